using System;
using UnityEngine;

/// <summary>
/// Readme scriptable object.
/// </summary>
public class Readme : ScriptableObject
{
    /// <summary>
    /// Readme icon
    /// </summary>
    public Texture2D icon;
    /// <summary>
    /// Readme Title
    /// </summary>
    public string title;
    /// <summary>
    /// Reaedme sections array.
    /// </summary>
    public Section[] sections;
    /// <summary>
    /// True if layout has been loaded.
    /// </summary>
    public bool loadedLayout;
    /// <summary>
    /// Readme section.
    /// </summary>
    [Serializable]
    public class Section
    {
        /// <summary>
        /// Heading for section.
        /// </summary>
        public String heading;
        /// <summary>
        /// Text of this section.
        /// </summary>
        public String text;
        /// <summary>
        /// Text to show on button to view more info in Web Page.
        /// </summary>
        public String linkText;
        /// <summary>
        /// URL to view more info in Web Page.
        /// </summary>
        public String url;
    }
}
