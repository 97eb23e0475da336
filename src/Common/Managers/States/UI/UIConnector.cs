/*
 * Base MonoBehaviour for UI reference holders, with a check that fails on missing references.
 */
using System;
using UnityEngine;

namespace Common.Managers.States.UI
{
	public class UIConnector : MonoBehaviour
	{
		protected void AssertNotNull( params UnityEngine.Object[] objects )
		{
			foreach( var obj in objects )
			{
				// Unity's overloaded == treats destroyed objects as null as well as unassigned
				// ones, and the first match throws.
				if( obj == null )
				{
					throw new Exception( "All params in " + GetType() + " has to be filled!" );
				}
			}
		}
	}
}
