using UnityEngine;

// Makes the parent panel center on the selected item when it receives focus
public class UICenterOnSelect : MonoBehaviour
{
	void OnSelect ()
	{
	    UICenterOnChild ucoc = NGUITools.FindInParents<UICenterOnChild>(gameObject);
	    UIPanel p = NGUITools.FindInParents<UIPanel>(gameObject);
		// Own centering takes priority; if it is disabled, nothing moves.
		if (ucoc != null )
		{
			if( ucoc.enabled )
			ucoc.CenterOn(transform);
		}
		else
		if (p != null && p.clipping != UIDrawCall.Clipping.None)
		{
	    	UIScrollView sv = p.GetComponent<UIScrollView>();
	    	// Negating the item's panel-space position gives the offset that centers it.
	    	Vector3 v = -p.cachedTransform.InverseTransformPoint(transform.position);

	    	// Axes the scroll view cannot move keep their current position; with no scroll view
	    	// both axes centre.
	    	if (sv != null && !sv.canMoveHorizontally) v.x = p.cachedTransform.localPosition.x;
	    	if (sv != null && !sv.canMoveVertically) v.y = p.cachedTransform.localPosition.y;

			SpringPanel.Begin(p.cachedGameObject, v, 6f);
		}
	}
	
}
