/*
 * Forwards each OnCollisionEnter to the onCollision delegate when one is assigned.
 */
using System;
using UnityEngine;

public class OnCollision : MonoBehaviour
{
	private void OnCollisionEnter(Collision collision)
	{
		if (onCollision != null)
		{
			onCollision(collision);
		}
	}

	public Action<Collision> onCollision;
}
