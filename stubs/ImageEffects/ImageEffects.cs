// Renderer stand-ins for the image-effect scripts the debug options switch on and off; they render nothing.
using UnityEngine;

public class RealBloom : MonoBehaviour { }

public class AA : MonoBehaviour { }

public class GlobalFog : MonoBehaviour { }

public class Tonemapping : MonoBehaviour { }
