/*
 * Keeps named text parameters for one GameObject in an inspector-editable list and answers lookups
 * by name. Setting a value updates the first matching entry or appends a new one, then by default
 * re-localizes the Localize component on the same object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	public class LocalizationParamsManager : MonoBehaviour, ILocalizationParamsManager
	{
		[System.Serializable]
		public struct ParamValue
		{
			public string Name;
			public string Value;
		}
		
		[SerializeField]
		public List<ParamValue> _Params = new List<ParamValue>();

		public string GetParameterValue(string ParamName)
		{
			if (_Params!=null)
			{
				for (int i=0, imax=_Params.Count; i<imax; ++i)
				{
					if (_Params[i].Name==ParamName)
					{
						return _Params[i].Value;
					}	
				}
			}
			// Null when the list is null or holds no entry with that name.
			return null;
		}

		public void SetParameterValue(string ParamName, string ParamValue, bool localize = true)
		{
			bool found = false;
			for (int i=0, imax=_Params.Count; i<imax; ++i)
			{
				if (_Params[i].Name==ParamName)
				{
					// ParamValue is a struct, so the entry is copied, changed and written back
					// into the list.
					ParamValue Param = _Params[i];
					Param.Value = ParamValue;
					_Params[i] = Param;
					found = true;
					break;
				}	
			}

			if (!found)
			{
				_Params.Add (new ParamValue{ Name = ParamName, Value = ParamValue });
			}
			if ( localize )
				OnLocalize();
		}

        public void OnLocalize()
        {
            Localize localize = GetComponent<Localize>();
            if (localize != null)
                localize.OnLocalize(true);
		}
	}
}
