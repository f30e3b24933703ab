/*
 * Delegate type taking a loaded AssetBundle and returning a ushort value.
 */
using UnityEngine;

namespace Modding
{
    public delegate ushort AssetBundleEvent(AssetBundle assetBundle);
}
