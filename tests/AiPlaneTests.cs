using UnityEngine;
using Xunit;

public class AiPlaneTests : TestBase
{
	private static AIPlaneController NpcOnPath(out PlaneController blocker)
	{
		Scenes.MainCamera();
		Scenes.StraightPath(0, 1000, 2000);
		Scenes.PlaneManager();
		GameObject other = Scenes.Plane("Aircraft01", "Player");
		other.transform.position = new Vector3(500, 10, 0);
		other.SetActive(true);
		blocker = other.GetComponent<PlaneController>();
		blocker.enabled = false;
		GameObject npc = Scenes.Plane("Aircraft01AI", "Npc");
		npc.transform.position = new Vector3(0, 10, 20);
		npc.SetActive(true);
		return npc.GetComponent<AIPlaneController>();
	}

	// Damage raises one DamagedEvent per evaluation, so the count shows how many evaluations ran.
	private static int DamagedEventsIn(AIPlaneController ai, int frames)
	{
		int count = 0;
		PerceptionController.PerceptionEventHandler counter = () => ++count;
		ai.Perception.EventsDictionary[PerceptionPlaneController.PlaneEventIds.DamagedEvent].Add(counter);
		ai.Perception.Knowledge.Damaged = true;
		Frames(frames);
		ai.Perception.Knowledge.Damaged = false;
		ai.Perception.EventsDictionary[PerceptionPlaneController.PlaneEventIds.DamagedEvent].Remove(counter);
		return count;
	}

	[Fact]
	public void NpcFollowsThePathKeepsItsDistanceAndStopsSteeringWhenCrashed()
	{
		PlaneController blocker;
		AIPlaneController ai = NpcOnPath(out blocker);
		PlaneController plane = ai.GetComponent<PlaneController>();
		Frames(30);
		float travelled = ai.PathNavigator.DistanceTraveled;
		Assert.True(travelled > 25.0f);
		Assert.True(plane.CurrentSpeed > 5.0f);
		Assert.True(Mathf.Abs(plane.transform.position.x) < 1.0f);
		Frames(10);
		Assert.True(ai.PathNavigator.DistanceTraveled > travelled);
		Assert.Equal(1, ai.Perception.Knowledge.ObservableCount);
		// One evaluation per 0.2 s interval, which spans two or three 0.1 s frames as float time
		// adds up; still one after a disable and enable.
		Assert.InRange(DamagedEventsIn(ai, 20), 6, 10);
		ai.Perception.enabled = false;
		ai.Perception.enabled = true;
		Frames(10);
		Assert.InRange(DamagedEventsIn(ai, 20), 6, 10);

		blocker.transform.position = plane.transform.position + plane.transform.forward * 10.0f;
		Frames(5);
		Assert.False(ai.Perception.IsSafeDistanceFromObservables());
		Assert.NotEqual(Vector3.zero, ai.PathNavigator.Offset);
		blocker.transform.position = new Vector3(500, 10, 0);
		Frames(5);
		Assert.True(ai.Perception.IsSafeDistanceFromObservables());
		Assert.Equal(Vector3.zero, ai.PathNavigator.Offset);
		// Out of sight, the blocker is no closest plane, whatever distance was last seen.
		PerceptionPlaneController.KnowledgePlaneData.ObservablePlaneData nearest;
		Assert.False(ai.Perception.Knowledge.GetClosestObservableData(out nearest));

		// Just after a sensor tick, the sensor hits the blocker, seen 15 units ahead: the NPC swerves
		// to pass it, and comes back to the path when the next tick finds the path clear.
		ai.Perception.Knowledge.PathObstructed = true;
		for (int i = 0; i < 10 && ai.Perception.Knowledge.PathObstructed; ++i) StandIn.Frame(FrameSeconds);
		ai.Perception.Knowledge.GetObservableDataAtIndex(0, out nearest);
		nearest.Visible = true;
		nearest.Distance = 15.0f;
		ai.Perception.Knowledge.PathObstructed = true;
		ai.Perception.TriggerEvent(PerceptionPlaneController.PlaneEventIds.PathObstructedEvent);
		Frames(2, 0.05f);
		Assert.NotEqual(Vector3.zero, ai.PathNavigator.Offset);
		Frames(5);
		Assert.False(ai.Perception.Knowledge.PathObstructed);
		Assert.Equal(Vector3.zero, ai.PathNavigator.Offset);

		float speed = plane.CurrentSpeed;
		ai.SendMessage("CrashedMessage");
		Frames(10);
		Assert.True(plane.CurrentSpeed < speed - 0.5f);
		Frames(10);
		Assert.True(ai.Perception.HasCrashed());

		ai.SendMessage("ResetMessage");
		Assert.False(ai.Perception.HasCrashed());
		speed = plane.CurrentSpeed;
		Frames(10);
		Assert.True(plane.CurrentSpeed > speed + 0.5f);
		Assert.DoesNotContain(StandIn.Log, line => line.StartsWith("Exception"));

		// A lone NPC, with no plane to observe, still evaluates and senses its path clear.
		StandIn.Reset();
		Scenes.MainCamera();
		Scenes.StraightPath(0, 1000, 2000);
		Scenes.PlaneManager();
		GameObject lone = Scenes.Plane("Aircraft01AI", "Npc");
		lone.SetActive(true);
		ai = lone.GetComponent<AIPlaneController>();
		Frames(12);
		ai.Perception.Knowledge.PathObstructed = true;
		Frames(3);
		Assert.False(ai.Perception.Knowledge.PathObstructed);
		Assert.InRange(DamagedEventsIn(ai, 20), 6, 10);
	}

	[Fact]
	public void NpcUsesAFullGaugeAndDisablingItHoldsThePlane()
	{
		PlaneController blocker;
		AIPlaneController ai = NpcOnPath(out blocker);
		PlaneController plane = ai.GetComponent<PlaneController>();
		Frames(5);
		// With its nose 70 degrees off the path, a full gauge waits until the NPC has turned back.
		plane.transform.rotation = Quaternion.Euler(0, 70, 0);
		PickableController pickup = Make<PickableController>("GaugePickup");
		pickup.mType = PickableController.eType.kSpeedGaugePickUp;
		for (int i = 0; i < 3; ++i)
			pickup.SendMessage("OnTriggerEnter", ai.GetComponent<Collider>());
		for (int i = 0; i < 300 && !plane.IsSpeedBoostActive; ++i)
			StandIn.Frame(FrameSeconds);
		Assert.True(plane.IsSpeedBoostActive);
		Assert.True(Vector3.Angle(plane.transform.forward, Vector3.forward) < 26.0f);

		ai.enabled = false;
		Assert.False(plane.enabled);
		Assert.False(ai.BehaviorTreeController.enabled);
		ai.enabled = true;
		Assert.True(plane.enabled);
	}

	[Fact]
	public void ActorRecordsBecomeNamedTaggedPlayerAndNpcPlanes()
	{
		Scenes.MainCamera();
		Scenes.StraightPath(0, 300, 600);
		PlaneManager manager = Scenes.PlaneManager();
		var prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		GameObject prefab = Scenes.Plane("PlanePrefab", "Player");
		prefab.transform.parent = prefabs.transform;
		prefab.SetActive(true);

		var spawner = new GameObject("Actors");
		spawner.SetActive(false);
		ActorInstantiator actors = spawner.AddComponent<ActorInstantiator>();
		actors.mActorsToInstantiate = new[]
		{
			new ActorInstantiator.ActorRecord { mType = ActorInstantiator.ActorRecord.eType.Npc, mActorPrefab = prefab },
			new ActorInstantiator.ActorRecord { mType = ActorInstantiator.ActorRecord.eType.Player, mActorPrefab = prefab },
			new ActorInstantiator.ActorRecord { mType = ActorInstantiator.ActorRecord.eType.Npc, mActorPrefab = prefab },
		};
		spawner.SetActive(true);

		Assert.Equal(3, spawner.transform.childCount);
		Transform npc = spawner.transform.GetChild(0), player = spawner.transform.GetChild(1);
		Assert.Equal("Aircraft01AI", npc.name);
		Assert.Equal("Npc", npc.tag);
		Assert.True(npc.GetComponent<AIPlaneController>().enabled);
		Assert.False(npc.GetComponent<PlayerPlaneController>().enabled);
		Assert.Equal("Aircraft01", player.name);
		Assert.Equal("Player", player.tag);
		Assert.True(player.GetComponent<PlayerPlaneController>().enabled);
		Assert.False(player.GetComponent<AIPlaneController>().enabled);
		// The prefab's AI is disabled and so is the clone's, whose OnDisable would switch the plane off.
		Assert.True(player.GetComponent<PlaneController>().enabled);
		Assert.Equal("Aircraft02AI", spawner.transform.GetChild(2).name);
		Assert.Equal(new Vector3(0, 200, 0), player.position);
		Assert.Equal(3, manager.PlaneCount);
		Assert.Same(player.GetComponent<PlaneController>(), manager.Player);
	}
}
