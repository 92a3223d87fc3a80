/*
 * Maps each clip type to its descriptor. The clip classes register from their static constructors,
 * and registering a type again replaces its earlier descriptor. Looking up a null or unregistered
 * type returns null rather than throwing.
 */
using System.Collections.Generic;

/// <summary>
/// The clip types that registered themselves, found by type.
/// </summary>
public static class CinemaClipRegistry
{
	private static Dictionary<System.Type, CinemaClipDescriptor> mDescriptors = new Dictionary<System.Type, CinemaClipDescriptor>();

	public static void RegisterClipType(CinemaClipDescriptor descriptor)
	{
		mDescriptors[descriptor.ClipType] = descriptor;
	}

	public static CinemaClipDescriptor FindDescriptorByType(System.Type clipType)
	{
		CinemaClipDescriptor descriptor;
		if (clipType != null && mDescriptors.TryGetValue(clipType, out descriptor))
			return descriptor;
		return null;
	}
}
