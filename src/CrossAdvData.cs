/*
 * Mirrors a two-object JSON document: meta with version and integer timestamp, data with image and
 * url strings.
 */
using System;
using UnityEngine;
using RenriRio;


public struct CrossAdvData
{
    public Meta meta;
    public Data data;
    
    
    [Serializable]
    public struct Meta
    {
        public string version;
        public int timestamp;
    }
    [Serializable]
    public struct Data
    {
        public string image;
        public string url;
    }
}
