/*
 * A Unity component that tags its object with a group and an integer id, both set in the inspector
 * and only readable from other code.
 */
using System;
using UnityEngine;



public class PlaceMarker : MonoBehaviour
{
	/// <summary>
	/// UNSET is zero, so a newly added component starts with no group.
	/// </summary>
	public enum GroupID : Int32 { UNSET = default( Int32 ), FREDDY_SIGN = 1 }


	// ••••••••••••••••••••••••••••••••••••••••
	#region INSPECTOR FIELD VARIABLES
	// ========================================

	[TooltipAttribute( "provide description for inspector, editor only" )]
	[SerializeField]
	private String description;



	[SerializeField]
	private GroupID group;

		public GroupID Group
		{
			get { return group; }
			private set { group = value; }
		}



	/// <summary>
	/// Starts at -1 until a value is entered in the inspector.
	/// </summary>
	[SerializeField]
	private Int32 id = -1;

		public Int32 Id
		{
			get { return id; }
			private set { id = value; }
		}

	// ••••••••••••••••••••••••••••••••••••••••
	#endregion INSPECTOR FIELD VARIABLES
}
