// Stand-in for I2 Localization's ILocalizationParamsManager: what gives the values of {[NAME]} parameters in translations.
namespace I2.Loc
{
	public interface ILocalizationParamsManager
	{
		string GetParameterValue(string Param);
	}
}
