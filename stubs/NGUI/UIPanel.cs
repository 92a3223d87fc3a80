// Small working replacement for NGUI's panels and scrolling: UIPanel with its clipping, UIDrawCall.Clipping,
// UIScrollView's movable axes, SpringPanel (eases a panel to a position), UICenterOnChild and NGUITools.FindInParents.
using UnityEngine;

public class UIDrawCall
{
	public enum Clipping
	{
		None,
		TextureMask,
		SoftClip,
		ConstrainButDontClip,
	}
}

public class UIPanel : MonoBehaviour
{
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;

	public Transform cachedTransform { get { return transform; } }

	public GameObject cachedGameObject { get { return gameObject; } }
}

public class UIScrollView : MonoBehaviour
{
	public bool canMoveHorizontally = true;
	public bool canMoveVertically = true;
}

public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10.0f;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>() ?? go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		transform.localPosition = Vector3.Lerp(transform.localPosition, target, strength * Time.unscaledDeltaTime);
		if ((transform.localPosition - target).sqrMagnitude < 0.0001f)
		{
			transform.localPosition = target;
			enabled = false;
		}
	}
}

// Moves the panel above it, on its scroll view's free axes, so the given child sits at the panel's centre
// (where the panel's parent has its origin), wherever the panel already is.
public class UICenterOnChild : MonoBehaviour
{
	private const float kSpringStrength = 8.0f;

	public void CenterOn(Transform target)
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (panel == null || target == null) return;
		Vector3 position = -panel.cachedTransform.InverseTransformPoint(target.position);
		UIScrollView scrollView = panel.GetComponent<UIScrollView>();
		if (scrollView != null && !scrollView.canMoveHorizontally) position.x = panel.cachedTransform.localPosition.x;
		if (scrollView != null && !scrollView.canMoveVertically) position.y = panel.cachedTransform.localPosition.y;
		SpringPanel.Begin(panel.cachedGameObject, position, kSpringStrength);
	}
}

public static class NGUITools
{
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go == null ? null : go.GetComponentInParent<T>();
	}
}
