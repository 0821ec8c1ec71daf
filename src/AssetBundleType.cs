/*
 * Serializable pairing of an asset name with the kind of bundle it belongs to.
 */
using System;

[Serializable]
public class AssetBundleType
{
    public enum AssetType
    {
        trial,
        search,
        photo,
        nurie
    }
    public string assetName;
    public AssetType type;
}
