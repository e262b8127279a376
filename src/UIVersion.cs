/*
 * Writes "v." and the static version number into the label once. Other code reads these static
 * settings, for example the marketplace choice in UIUpgradeButton.
 */
using UnityEngine;

/// <summary>
/// Simple semi-automatic version number indicator.
/// </summary>

[RequireComponent(typeof(UILabel))]
public class UIVersion : MonoBehaviour
{
	public enum Marketplace
	{
		Direct,
		AndroidGoogle,
		AndroidAmazon,
		iOS,
	}

	public static int version = 160;
	public static int deviceID = 5;
	public static bool fullVersion = false;
	public static bool showcase = false;
	public static Marketplace marketplace = Marketplace.AndroidGoogle;

	void Start ()
	{
		UILabel lbl = GetComponent<UILabel>();

		// Version number
		lbl.text = "v." + version;

		// Only this component is removed, so the label text and the static fields stay.
		Destroy(this);
	}
}
