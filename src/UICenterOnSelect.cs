using UnityEngine;

// Makes the parent panel center on the selected item when it receives focus
public class UICenterOnSelect : MonoBehaviour
{
	void OnSelect ()
	{
	    UICenterOnChild centerOnChild = NGUITools.FindInParents<UICenterOnChild>(gameObject);
	    UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		// Own centering takes priority; if it is disabled, nothing moves.
		if (centerOnChild != null )
		{
			if( centerOnChild.enabled )
			centerOnChild.CenterOn(transform);
		}
		else
		if (panel != null && panel.clipping != UIDrawCall.Clipping.None)
		{
	    	UIScrollView scrollView = panel.GetComponent<UIScrollView>();
	    	// Negating the item's panel-space position gives the panel position that centers it.
	    	Vector3 targetPosition = -panel.cachedTransform.InverseTransformPoint(transform.position);

	    	// Axes the scroll view cannot move keep their current position; with no scroll view
	    	// both axes centre.
	    	if (scrollView != null && !scrollView.canMoveHorizontally) targetPosition.x = panel.cachedTransform.localPosition.x;
	    	if (scrollView != null && !scrollView.canMoveVertically) targetPosition.y = panel.cachedTransform.localPosition.y;

			SpringPanel.Begin(panel.cachedGameObject, targetPosition, 6f);
		}
	}
	
}
