/*
 * Registers itself as a global parameter source with LocalizationManager while enabled and
 * re-localizes everything on registration; GetParameterValue returns null here and is virtual so
 * subclasses can supply values.
 */
using UnityEngine;

namespace I2.Loc
{
	public class RegisterGlobalParameters : MonoBehaviour, ILocalizationParamsManager
	{
	    public virtual void OnEnable ()
	    {
	        if (!LocalizationManager.ParamManagers.Contains(this))
	        {
	            LocalizationManager.ParamManagers.Add(this);
	            LocalizationManager.LocalizeAll(true);
	        }
	    }

	    public virtual void OnDisable ()
	    {
	        LocalizationManager.ParamManagers.Remove(this);
	    }

	    public virtual string GetParameterValue( string ParamName )
	    {
	        return null;
	    }
	}
}
