using System.Reflection;
using UnityEngine;

namespace Popo{
    /// <summary>
    /// The mod's own asset bundle, embedded in the plug-in: models and sprites that every later
    /// step loads by name.
    /// </summary>
    class Assets
    {
        internal static AssetBundle MainAssetBundle;

        internal static void PopulateAssets(){
            using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Popo.popobundle")){
                MainAssetBundle = AssetBundle.LoadFromStream(assetStream);
            }
        }
    }
}
