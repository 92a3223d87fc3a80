// Small working replacement for NGUI's UISprite: a widget whose fill amount and width are kept.
using UnityEngine;

public class UISprite : MonoBehaviour
{
	private float mFillAmount = 1.0f;

	public int width = 100;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}
