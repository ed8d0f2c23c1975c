/*
 * Declares a cloud services demo class that adds no members to its base, NPDisabledFeatureDemo.
 */
using UnityEngine;
using VoxelBusters.Utility;
using VoxelBusters.NativePlugins;

namespace VoxelBusters.NativePlugins.Demo 
{
    public class CloudServicesDemo : NPDisabledFeatureDemo
    {
        #region Properties
        #pragma warning disable
        #pragma warning restore
        #endregion
    }

}
