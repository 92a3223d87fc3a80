using UnityEngine;

// This class marks a game object as billboard.  This means that if billboard batching is enabled, this object will be folded
// into a giant billboard mesh and destroyed after the batching system initializes, destroying all child billboard objects
// in the process.

public class Billboard : MonoBehaviour {
}
