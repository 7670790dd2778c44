/*
 * Loads the BuildConfig text asset from Resources, parses its JSON into a BuildConfig, and looks
 * up environment values by name in its list of name/value pairs.
 */
using System;
using System.Collections.Generic;
using RenriRio.BuildConfigCollection;
using UnityEngine;

namespace RenriRio.BuildConfigCollection
{
    [Serializable]
    public class BuildConfig
    {
        public List<Enviroment> Enviroments;

        public string GetEnviroment(string name)
        {
            // Returns the Value of the first entry whose Name matches exactly, or null when no
            // entry matches.
            return Enviroments.Find(e => e.Name == name)?.Value;
        }
    }

    [Serializable]
    public class Enviroment
    {
        public string Name;
        public string Value;
    }
}

namespace RenriRio
{
    public static class BuildConfigLoader
    {
        public static BuildConfig LoadConfiguration()
        {
            TextAsset asset = Resources.Load<TextAsset>("BuildConfig");
            return JsonUtility.FromJson<BuildConfig>(asset.text);
        }
    }
}
