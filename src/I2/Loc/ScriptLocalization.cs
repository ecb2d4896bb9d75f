/*
 * Gives code typed access to translated game text: each static property looks up one fixed term
 * through Get, which forwards to LocalizationManager.GetTermTranslation. Terms that carry a
 * category prefix, such as "element/" or "modules/", sit in a nested class of the same name, while
 * terms without a prefix sit at the top level. Because each getter calls Get on every access,
 * nothing is cached and the returned text always follows the language current at that moment.
 */
namespace I2.Loc
{
    /// <summary>
    /// Static and stateless, so properties are read without creating an instance.
    /// </summary>
    public static class ScriptLocalization
	{
		/// <summary>
		/// Default overload: passes LocalizationManager.IsRight2Left as the RTL fix flag, so the
		/// caller does not choose it; every property below goes through this overload.
		/// </summary>
		public static string Get( string Term ) { return LocalizationManager.GetTermTranslation(Term, LocalizationManager.IsRight2Left); }
		/// <summary>
		/// Lets the caller decide the RTL fix explicitly instead of following IsRight2Left.
		/// </summary>
		public static string Get( string Term, bool FixForRTL ) { return LocalizationManager.GetTermTranslation(Term, FixForRTL); }
		/// <summary>
		/// Adds a maximum line length for the RTL fix, passed through unchanged.
		/// </summary>
		public static string Get( string Term, bool FixForRTL, int maxLineLengthForRTL  ) { return LocalizationManager.GetTermTranslation(Term, FixForRTL, maxLineLengthForRTL); }
		/// <summary>
		/// Adds the number-ignoring flag as the fourth argument; LocalizedString.ToString calls the
		/// same manager method directly with its own inverted flags.
		/// </summary>
		public static string Get( string Term, bool FixForRTL, int maxLineLengthForRTL, bool ignoreNumbers  ) { return LocalizationManager.GetTermTranslation(Term, FixForRTL, maxLineLengthForRTL,ignoreNumbers ); }

		
		
		/// <summary>
		/// Battle result texts; the term string is the property name with no category prefix.
		/// </summary>
		public static string battle_scene_lose_state {get { return Get("battle_scene_lose_state"); }}
		public static string battle_scene_win_state {get { return Get("battle_scene_win_state"); }}
		/// <summary>
		/// The three menu_scene_gift_open properties differ only in suffix, each mapped to the term
		/// of the same name.
		/// </summary>
		public static string menu_scene_gift_open_basis {get { return Get("menu_scene_gift_open_basis"); }}
		public static string menu_scene_gift_open_element {get { return Get("menu_scene_gift_open_element"); }}
		public static string menu_scene_gift_open_module {get { return Get("menu_scene_gift_open_module"); }}

		/// <summary>
		/// Title and description terms under the "element/" category, one pair for each of Air,
		/// Earth, Fire, None and Water.
		/// </summary>
		public static class element
		{
			/// <summary>
			/// The term string is typed separately from the property name, so renaming one does not
			/// rename the other.
			/// </summary>
			public static string element_description_Air {get { return Get ("element/element_description_Air"); }}
			public static string element_description_Earth {get { return Get ("element/element_description_Earth"); }}
			public static string element_description_Fire {get { return Get ("element/element_description_Fire"); }}
			public static string element_description_None {get { return Get ("element/element_description_None"); }}
			public static string element_description_Water {get { return Get ("element/element_description_Water"); }}
			/// <summary>
			/// Element titles follow the descriptions, in the same alphabetical order.
			/// </summary>
			public static string element_title_Air {get { return Get ("element/element_title_Air"); }}
			public static string element_title_Earth {get { return Get ("element/element_title_Earth"); }}
			public static string element_title_Fire {get { return Get ("element/element_title_Fire"); }}
			public static string element_title_None {get { return Get ("element/element_title_None"); }}
			public static string element_title_Water {get { return Get ("element/element_title_Water"); }}
		}

		/// <summary>
		/// Title and description terms under the "modules/" category, one pair for each of 21
		/// names, None included.
		/// </summary>
		public static class modules
		{
			/// <summary>
			/// Descriptions come first, sorted by name; the matching titles follow in the same
			/// order.
			/// </summary>
			public static string module_description_AOEDamageOnKill {get { return Get ("modules/module_description_AOEDamageOnKill"); }}
			public static string module_description_AOESlowOnKill {get { return Get ("modules/module_description_AOESlowOnKill"); }}
			public static string module_description_AOEStunOnKill {get { return Get ("modules/module_description_AOEStunOnKill"); }}
			public static string module_description_AOEUp {get { return Get ("modules/module_description_AOEUp"); }}
			public static string module_description_AttackSpeedHeatUp {get { return Get ("modules/module_description_AttackSpeedHeatUp"); }}
			public static string module_description_AttackSpeedUp {get { return Get ("modules/module_description_AttackSpeedUp"); }}
			public static string module_description_Burn {get { return Get ("modules/module_description_Burn"); }}
			public static string module_description_CostDecrease {get { return Get ("modules/module_description_CostDecrease"); }}
			public static string module_description_DamageHeatUp {get { return Get ("modules/module_description_DamageHeatUp"); }}
			public static string module_description_DamageUp {get { return Get ("modules/module_description_DamageUp"); }}
			public static string module_description_EnergyOnHit {get { return Get ("modules/module_description_EnergyOnHit"); }}
			public static string module_description_EnergyOnKill {get { return Get ("modules/module_description_EnergyOnKill"); }}
			public static string module_description_Income {get { return Get ("modules/module_description_Income"); }}
			public static string module_description_LevelUp {get { return Get ("modules/module_description_LevelUp"); }}
			public static string module_description_LivesUpOnKill {get { return Get ("modules/module_description_LivesUpOnKill"); }}
			/// <summary>
			/// None is an ordinary entry here, with its own description term.
			/// </summary>
			public static string module_description_None {get { return Get ("modules/module_description_None"); }}
			public static string module_description_PercentDamage {get { return Get ("modules/module_description_PercentDamage"); }}
			public static string module_description_RangeUp {get { return Get ("modules/module_description_RangeUp"); }}
			public static string module_description_SelfDestruct {get { return Get ("modules/module_description_SelfDestruct"); }}
			public static string module_description_SlowOnHit {get { return Get ("modules/module_description_SlowOnHit"); }}
			public static string module_description_StunOnHit {get { return Get ("modules/module_description_StunOnHit"); }}
			/// <summary>
			/// Titles use the module_title_ prefix in the term; each suffix matches a description
			/// entry above.
			/// </summary>
			public static string module_title_AOEDamageOnKill {get { return Get ("modules/module_title_AOEDamageOnKill"); }}
			public static string module_title_AOESlowOnKill {get { return Get ("modules/module_title_AOESlowOnKill"); }}
			public static string module_title_AOEStunOnKill {get { return Get ("modules/module_title_AOEStunOnKill"); }}
			public static string module_title_AOEUp {get { return Get ("modules/module_title_AOEUp"); }}
			public static string module_title_AttackSpeedHeatUp {get { return Get ("modules/module_title_AttackSpeedHeatUp"); }}
			public static string module_title_AttackSpeedUp {get { return Get ("modules/module_title_AttackSpeedUp"); }}
			public static string module_title_Burn {get { return Get ("modules/module_title_Burn"); }}
			public static string module_title_CostDecrease {get { return Get ("modules/module_title_CostDecrease"); }}
			public static string module_title_DamageHeatUp {get { return Get ("modules/module_title_DamageHeatUp"); }}
			public static string module_title_DamageUp {get { return Get ("modules/module_title_DamageUp"); }}
			public static string module_title_EnergyOnHit {get { return Get ("modules/module_title_EnergyOnHit"); }}
			public static string module_title_EnergyOnKill {get { return Get ("modules/module_title_EnergyOnKill"); }}
			public static string module_title_Income {get { return Get ("modules/module_title_Income"); }}
			public static string module_title_LevelUp {get { return Get ("modules/module_title_LevelUp"); }}
			public static string module_title_LivesUpOnKill {get { return Get ("modules/module_title_LivesUpOnKill"); }}
			public static string module_title_None {get { return Get ("modules/module_title_None"); }}
			public static string module_title_PercentDamage {get { return Get ("modules/module_title_PercentDamage"); }}
			public static string module_title_RangeUp {get { return Get ("modules/module_title_RangeUp"); }}
			public static string module_title_SelfDestruct {get { return Get ("modules/module_title_SelfDestruct"); }}
			public static string module_title_SlowOnHit {get { return Get ("modules/module_title_SlowOnHit"); }}
			public static string module_title_StunOnHit {get { return Get ("modules/module_title_StunOnHit"); }}
		}
	}
}
