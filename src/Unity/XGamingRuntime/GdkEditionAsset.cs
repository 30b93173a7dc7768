using UnityEngine;

namespace Unity.XGamingRuntime
{
    /// <summary>
    /// Defines the custom class that you can use to create a
    /// GDK edition asset.
    /// </summary>
    public class GdkEditionAsset : ScriptableObject
    {
        /// <summary>
        /// Serialized so the edition survives saving the asset; the property below exposes it
        /// read-only.
        /// </summary>
        [SerializeField]
        int m_EditionNumber;

        public int EditionNumber
        {
            get
            {
                return m_EditionNumber;
            }
        }

        public static GdkEditionAsset CreateInstance(int editionNumber)
        {
            // Unity requires ScriptableObjects to be created through CreateInstance rather than
            // new, so the field is set after construction instead of by a constructor.
            var data = CreateInstance<GdkEditionAsset>();
            data.m_EditionNumber = editionNumber;
            return data;
        }
    }
}
