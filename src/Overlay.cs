/*
 * Hides itself on Awake; Show and Dismiss switch its GameObject on and off.
 */
using UnityEngine;

public class Overlay : MonoBehaviour
{
	private void Awake()
	{
		Dismiss();
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Dismiss()
	{
		gameObject.SetActive(false);
	}
}
