using System;
using UnityEngine;

// This class is used to provide information to the Readme Importer.
public class Readme : ScriptableObject
{
    /// <summary>
    /// Nested serializable type so the sections show and save in the asset's inspector.
    /// </summary>
    [Serializable]
    public class Section
    {
        // Heading of the section in the Readme settings foldout.
        public string heading;

        // Text for the body of the section that gets displayed in the Readme settings foldout.
        public string text;

        // The text that's displayed in the Open link button.
        public string linkText;

        // URL that the link button goes to.
        public string url;
    }

    // Icon that's displayed next to the logo.
    public Texture2D icon;

    // Title to that's displayed below the logo.
    public string title;

    // Array or Sections to create in the Readme settings foldout.
    public Section[] sections;

    // This is used internally to track if the Readme has been imported
    // or the layout has been loaded once.
    public bool loadedLayout;
}
