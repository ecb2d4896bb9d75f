/*
 * Event arguments that carry a text message describing an ad error.
 */
using System;

namespace GoogleMobileAds.Api
{
    public class AdErrorEventArgs : EventArgs
    {
        public AdErrorEventArgs()
        {
        }

        public string Message { get; set; }
    }
}
