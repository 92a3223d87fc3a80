/*
 * Pushes inspector-set float, vector, color and texture values onto the shared materials of the
 * scene's renderers, and later puts the original values back. SetProperties gives each renderer's
 * shared material to every configured property. A property with a MaterialName touches only
 * materials of that name; an empty name touches every material that has the property. Each
 * property caches the materials it changed and records each one's original value the first time,
 * and Unset restores them. Values are applied on Start and on inspector edits when ApplyOnEdit is
 * set. They are reverted on destroy, on quit, or when RevertAllChanges is ticked.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class OverrideMaterialProperties : MonoBehaviour
{
    [System.Serializable]
    public abstract class MaterialProperty
    {
        public string MaterialName;
        public string PropertyName; 

        protected abstract void Apply(Material sharedMaterial);
        protected abstract void Remove(Material sharedMaterial);

        /// <summary>
        /// Materials this property has changed, so that Unset and later Set calls know what to
        /// restore.
        /// </summary>
        private List<Material> mCachedMaterials = new List<Material>();

        public void Set(Material sharedMaterial)
        {
            // A material passes if its name matches, or if MaterialName is null or empty, in which
            // case any material with the property is taken.
            if (sharedMaterial.name == MaterialName || MaterialName == null || MaterialName == string.Empty)
            {
                if (sharedMaterial.HasProperty(PropertyName))
                {
                    if (!mCachedMaterials.Contains(sharedMaterial))
                    {
                        mCachedMaterials.Add(sharedMaterial);
                    }

                    // With a name set, a cached material whose name no longer matches, as after
                    // MaterialName changes, is restored and dropped before the new value goes on.
                    if (!string.IsNullOrEmpty(MaterialName))
                    {
                        // Iterate from the end so that we can safely remove from the list
                        for (int i = mCachedMaterials.Count - 1; i >= 0; --i)
                        {
                            Material cachedMaterial = mCachedMaterials[i];
                            if (cachedMaterial.name != MaterialName)
                            {
                                Remove(cachedMaterial);
                                mCachedMaterials.RemoveAt(i);
                            }
                        }
                    }

                    // Runs on every matching call, not only the first, so an edited Value is
                    // pushed again.
                    Apply(sharedMaterial);
                }
            }
        }

        public void Unset()
        {
            foreach (Material material in mCachedMaterials)
            {
                Remove(material);
            }

            // The original-value dictionaries are not cleared, so a later Set keeps the first
            // recorded original rather than reading back an overridden value.
            mCachedMaterials.Clear();
        }
    }

    [System.Serializable]
	public class FloatProperty : MaterialProperty
	{
		public float Value;

        /// <summary>
        /// Keyed by Material object. The first value read for a material is kept for good.
        /// </summary>
        private Dictionary<Material, float> mOriginalValues = new Dictionary<Material, float>();

        override protected void Apply(Material material)
        {
            // Each material records its own original value the first time it is seen, and is
            // later restored to it.
            if (!mOriginalValues.ContainsKey(material))
            {
                mOriginalValues[material] = material.GetFloat(PropertyName);
            }

			material.SetFloat(PropertyName, Value);
		}

        override protected void Remove(Material material)
        {
            if (material == null)
            {
                Debug.LogError("Material is null!");
                return;
            }

            material.SetFloat(PropertyName, mOriginalValues[material]);
            // Copies the original back into Value too, so after a revert the inspector shows the
            // material's original and the next Set applies that value unless it is edited.
            Value = mOriginalValues[material];
        }
	}
	
    [System.Serializable]
	public class VectorProperty : MaterialProperty
	{
		public Vector4 Value;

        /// <summary>
        /// Works the same way as FloatProperty, for vector values.
        /// </summary>
        private Dictionary<Material, Vector4> mOriginalValues = new Dictionary<Material, Vector4>();

		override protected void Apply(Material material)
		{
            if (!mOriginalValues.ContainsKey(material))
            {
                mOriginalValues[material] = material.GetVector(PropertyName);
            }

            material.SetVector(PropertyName, Value);
		}

        override protected void Remove(Material material)
        {
            if (material == null)
            {
                Debug.LogError("Material is null!");
                return;
            }

            material.SetVector(PropertyName, mOriginalValues[material]);
            Value = mOriginalValues[material];
        }
	}
	
    [System.Serializable]
	public class ColorProperty : MaterialProperty
	{
		public Color Value;

        /// <summary>
        /// Works the same way as FloatProperty, for color values.
        /// </summary>
        private Dictionary<Material, Color> mOriginalValues = new Dictionary<Material, Color>();

		override protected void Apply(Material material)
		{
            if (!mOriginalValues.ContainsKey(material))
            {
                mOriginalValues[material] = material.GetColor(PropertyName);
            }

            material.SetColor(PropertyName, Value);
		}

        override protected void Remove(Material material)
        {
            if (material == null)
            {
                Debug.LogError("Material is null!");
                return;
            }

            material.SetColor(PropertyName, mOriginalValues[material]);
            Value = mOriginalValues[material];
        }
	}
	
    [System.Serializable]
	public class TextureProperty : MaterialProperty
	{
		public Texture Texture;
		
        /// <summary>
        /// Works the same way as FloatProperty, for textures.
        /// </summary>
        private Dictionary<Material, Texture> mOriginalTextures = new Dictionary<Material, Texture>();

        override protected void Apply(Material material)
		{
            if (!mOriginalTextures.ContainsKey(material))
            {
                mOriginalTextures[material] = material.GetTexture(PropertyName);
            }

			material.SetTexture(PropertyName, Texture);
		}

        override protected void Remove(Material material)
        {
            if (material == null)
            {
                Debug.LogError("Material is null!");
                return;
            }

            material.SetTexture(PropertyName, mOriginalTextures[material]);
            Texture = mOriginalTextures[material];
        }
	}

	public FloatProperty[] FloatProperties;
	public VectorProperty[] VectorProperties;
	public ColorProperty[] ColorProperties;
	public TextureProperty[] TextureProperties;

	public bool ApplyOnEdit = false;
    public bool RevertAllChanges = false;

	void Start()
	{
		SetProperties();
	}

	void OnValidate()
	{
        // Acts as a one-shot button that clears itself. Revert runs before apply, so with
        // ApplyOnEdit also set the values are restored and then applied again.
        if (RevertAllChanges)
        {
            UnsetProperties();
            RevertAllChanges = false;
        }

        if (ApplyOnEdit)
        {
		    SetProperties();
        }
	}

    /// <summary>
    /// Restores originals so the shared material changes do not stay after the component goes.
    /// </summary>
    void OnDestroy()
    {
        UnsetProperties();
    }

    void OnApplicationQuit()
    {
        UnsetProperties();
    }

	void SetProperties()
	{
		// Only each renderer's first, shared material is considered. Renderers without one are
		// skipped.
		Renderer[] renderers = FindObjectsOfType<Renderer>();
		foreach (Renderer renderer in renderers)
		{
			if (renderer && renderer.sharedMaterial)
			{
                Material sharedMaterial = renderer.sharedMaterial;
				// Arrays run in the order float, vector, color, texture. Within one array, two
				// entries for the same material and property both apply, and the later one's value
				// remains.
				foreach (FloatProperty property in FloatProperties) property.Set(sharedMaterial);
                foreach (VectorProperty property in VectorProperties) property.Set(sharedMaterial);
				foreach (ColorProperty property in ColorProperties) property.Set(sharedMaterial);
				foreach (TextureProperty property in TextureProperties) property.Set(sharedMaterial);
			}
		}
	}

    void UnsetProperties()
    {
        foreach (FloatProperty property in FloatProperties) property.Unset();
        foreach (VectorProperty property in VectorProperties) property.Unset();
        foreach (ColorProperty property in ColorProperties) property.Unset();
        foreach (TextureProperty property in TextureProperties) property.Unset();
    }
}
