/*
 * Tests paths: PathController measures and evaluates its Bezier curves, and PathNavigator projects
 * a position onto the path to find its current point, a target ahead and the distance travelled.
 */
using UnityEngine;
using Xunit;

public class PathTests : TestBase
{
	[Fact]
	public void CurveLengthsEvaluationAndNavigatorAlongThePath()
	{
		// This path has two straight curves along z, from 0 to 300 and from 300 to 500.
		PathController path = Scenes.StraightPath(0, 300, 500);
		Assert.Equal(300.0f, path.GetCurve(0).Length, 2);
		Assert.Equal(500.0f, path.Length, 2);
		Near(new Vector3(0, 0, 150), path.GetCurve(0).Evaluate(0.5f));
		// Evaluate works by fraction of length, so 0.85 of the 300-unit curve gives z 255, and
		// 0.75 of the second curve gives 300 + 0.75 * 200 = 450.
		Near(new Vector3(0, 0, 255), path.GetCurve(0).Evaluate(0.85f));
		Near(new Vector3(0, 0, 450), path.GetCurve(1).Evaluate(0.75f));
		Assert.Null(path.GetCurve(2));

		PathNavigator navigator = Make<PathNavigator>("Plane");
		navigator.transform.position = new Vector3(0, 30, 150);
		// With an Offset of 5 along x, both points sit at x 0.5; the height of 30 is ignored, and
		// the target lies 100 units ahead.
		navigator.Offset = new Vector3(5, 0, 0);
		StandIn.Frame(FrameSeconds);
		Near(new Vector3(0.5f, 0, 150), navigator.CurrentPosition);
		Near(new Vector3(0.5f, 0, 250), navigator.TargetPosition);
		Near(Vector3.forward, navigator.CurrentDirection);
		Assert.Equal(150.0f, navigator.DistanceTraveled, 2);

		// The distance travelled keeps counting into the second curve.
		navigator.transform.position = new Vector3(0, 0, 350);
		StandIn.Frame(FrameSeconds);
		Assert.Equal(350.0f, navigator.DistanceTraveled, 2);
		Assert.Equal(350.0f, navigator.CurrentPosition.z, 2);
		Assert.Equal(450.0f, navigator.TargetPosition.z, 2);

		// Curves under 40 units long keep both ends in their sample table.
		PathController shortPath = Scenes.StraightPath(0, 15, 45);
		Near(new Vector3(0, 0, 7.5f), shortPath.GetCurve(0).Evaluate(0.5f));
		Near(new Vector3(0, 0, 30), shortPath.GetCurve(1).Evaluate(0.5f));
	}

	[Fact]
	public void PositionsOffThePathKeepTheLastPointAndRescanAllCurves()
	{
		Scenes.StraightPath(0, 300, 600);
		PathNavigator navigator = Make<PathNavigator>("Plane");
		navigator.transform.position = new Vector3(0, 0, 500);
		StandIn.Frame(FrameSeconds);
		Assert.Equal(500.0f, navigator.CurrentPosition.z, 2);

		Vector3 point;
		// A point far to the side, or before the start of the path, is not found and gives a zero
		// point; a point on the path is found and updates DistanceTraveled.
		Assert.False(navigator.PointOnPath(new Vector3(1000, 0, 100), 0, out point));
		Assert.Equal(Vector3.zero, point);
		Assert.False(navigator.PointOnPath(new Vector3(0, 0, -50), 0, out point));
		Assert.True(navigator.PointOnPath(new Vector3(0, 0, 100), 0, out point));
		Assert.Equal(100.0f, navigator.DistanceTraveled, 2);

		// A path laid 400 units up is found under the plane: height is ignored.
		StandIn.Reset();
		var high = new GameObject("Path");
		// The object stays inactive until its tag and curves are set, so the controller's
		// activation already sees them.
		high.SetActive(false);
		high.tag = "Path";
		high.AddComponent<PathController>().mCurves = new[] { new PathController.Bezier(new Vector3(0, 400, 0), new Vector3(0, 400, 300), new Vector3(0, 400, 100), new Vector3(0, 400, 200)) };
		high.SetActive(true);
		navigator = Make<PathNavigator>("Plane");
		navigator.transform.position = new Vector3(0, 400, 100);
		StandIn.Frame(FrameSeconds);
		Near(new Vector3(0, 400, 100), navigator.CurrentPosition);
	}
}
