/*
 * Subclasses the Unity UI Image without adding any members.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomImage : Image {
}
