/*
 * While enabled, the component registers itself with LocalizationManager's parameter managers and
 * relocalizes everything when it first joins. The virtual GetParameterValue returns null here.
 */
using System;
using System.Collections.Generic;
using UnityEngine; 

namespace I2.Loc
{
	public class RegisterGlobalParameters : MonoBehaviour, ILocalizationParamsManager
	{
		public virtual void OnEnable()
		{
			// The Contains check prevents duplicate registration and repeated relocalizing.
			if (!LocalizationManager.ParamManagers.Contains(this))
			{
				LocalizationManager.ParamManagers.Add(this);
				LocalizationManager.LocalizeAll (true);
			}
		}

		public virtual void OnDisable()
		{
			LocalizationManager.ParamManagers.Remove(this);
		}

		public virtual string GetParameterValue(string ParamName)
		{
			return null;
		}
	}
}
