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

        private List<Material> mCachedMaterials = new List<Material>();

        public void Set(Material sharedMaterial)
        {
            // A null or empty MaterialName matches every shared material that has PropertyName.
            if (sharedMaterial.name == MaterialName || MaterialName == null || MaterialName == string.Empty)
            {
                if (sharedMaterial.HasProperty(PropertyName))
                {
                    // The cache lists every material touched, so Unset can restore each one once.
                    if (!mCachedMaterials.Contains(sharedMaterial))
                    {
                        mCachedMaterials.Add(sharedMaterial);
                    }

                    // With a named target, cached materials whose name no longer matches get their
                    // original value back and leave the cache. This covers MaterialName being
                    // changed in the inspector.
                    if (MaterialName != string.Empty)
                    {
                        // Iterate from the end so that we can safetly remove from the list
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

            mCachedMaterials.Clear();
        }
    }

    [System.Serializable]
	public class FloatProperty : MaterialProperty
	{
		public float Value;

        private float mOriginalValue;
        private bool mOriginalValueSaved = false;

        override protected void Apply(Material material)
        {
            // Only the first material seen records the original value. Every cached material is
            // later restored to that one value, even if its own value differed.
            if (!mOriginalValueSaved)
            {
                mOriginalValue = material.GetFloat(PropertyName);
                mOriginalValueSaved = true;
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

            material.SetFloat(PropertyName, mOriginalValue);
            // The inspector value is reset to the original, so the next Apply writes the original
            // unless it is edited again.
            Value = mOriginalValue;
            material = null;
        }
	}
	
    [System.Serializable]
	public class VectorProperty : MaterialProperty
	{
		public Vector4 Value;

        private Vector4 mOriginalValue;
        private bool mOriginalValueSaved = false;

		override protected void Apply(Material material)
		{
            if (!mOriginalValueSaved)
            {
                mOriginalValue = material.GetVector(PropertyName);
                mOriginalValueSaved = true;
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

            material.SetVector(PropertyName, mOriginalValue);
            Value = mOriginalValue;
            material = null;
        }
	}
	
    [System.Serializable]
	public class ColorProperty : MaterialProperty
	{
		public Color Value;

        private Color mOriginalValue;
        private bool mOriginalValueSaved = false;

		override protected void Apply(Material material)
		{
            if (!mOriginalValueSaved)
            {
                mOriginalValue = material.GetColor(PropertyName);
                mOriginalValueSaved = true;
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

            material.SetColor(PropertyName, mOriginalValue);
            Value = mOriginalValue;
            material = null;
        }
	}
	
    [System.Serializable]
	public class TextureProperty : MaterialProperty
	{
		public Texture Texture;
		
        private Texture mOriginalTexture;
        private bool mOriginalTextureSaved = false;

        override protected void Apply(Material material)
		{
            if (!mOriginalTextureSaved)
            {
                mOriginalTexture = material.GetTexture(PropertyName);
                mOriginalTextureSaved = true;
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

            material.SetTexture(PropertyName, mOriginalTexture);
            Texture = mOriginalTexture;
            material = null;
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

	/// <summary>
	/// Revert runs before apply, so ticking both restores the originals and then applies the
	/// current values again.
	/// </summary>
	void OnValidate()
	{
        if (RevertAllChanges)
        {
            UnsetProperties();
            // Cleared so the revert runs once per tick of the box.
            RevertAllChanges = false;
        }

        if (ApplyOnEdit)
        {
		    SetProperties();
        }
	}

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
		// Shared materials are changed, so every renderer using one sees the change. In the editor
		// these are the asset's own materials.
		Renderer[] renderers = FindObjectsOfType<Renderer>();
		foreach (Renderer renderer in renderers)
		{
			if (renderer && renderer.sharedMaterial)
			{
                Material sharedMaterial = renderer.sharedMaterial;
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
