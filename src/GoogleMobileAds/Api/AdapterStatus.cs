namespace GoogleMobileAds.Api {
    /// <summary>
    /// Initialization result for one mediation adapter; it is only built inside the ads library.
    /// </summary>
    public class AdapterStatus {
        internal AdapterStatus(AdapterState state, string description,
                               int latency) {
            this.InitializationState = state;
            this.Description = description;
            this.Latency = latency;
        }

        /// <summary>
        /// Gets the adapter initialization state.
        /// </summary>
        public AdapterState InitializationState {
            get; private set;
        }

        /// <summary>
        /// Gets the adapter description.
        /// </summary>
        public string Description {
            get; private set;
        }

        /// <summary>
        /// Gets the adapter latency.
        /// </summary>
        public int Latency {
            // Reported as the adapter gives it; the unit is not set here.
            get; private set;
        }
    }
}
