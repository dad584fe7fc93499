/*
 * Hides the panel on Awake and shows or hides it through Open, Close and the close button's click
 * listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class Modal : MonoBehaviour
{
	[Tooltip("A button that closes the modal")]
	public Button closeButton;

	private void Awake()
	{
		closeButton.onClick.AddListener(Close);
		gameObject.SetActive(false);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	public void Open()
	{
		gameObject.SetActive(true);
	}
}
