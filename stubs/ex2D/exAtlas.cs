// Stand-in for ex2D's exAtlas: a named list of sprite elements with their sizes.
using System;
using System.Collections.Generic;
using UnityEngine;

public class exAtlas : ScriptableObject
{
    [Serializable]
    public class Element
    {
        public string name;
        public float width;
        public float height;
    }

    public List<Element> elements = new List<Element>();

    // -1 when the atlas has no element of that name.
    public int GetIndexByName(string name)
    {
        return elements.FindIndex(e => e.name == name);
    }

    public Element GetElement(int index)
    {
        return index >= 0 && index < elements.Count ? elements[index] : null;
    }
}
