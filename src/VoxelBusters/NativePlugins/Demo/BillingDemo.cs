/*
 * Declares a billing demo class that adds no members to its base, NPDisabledFeatureDemo.
 */
using UnityEngine;
using VoxelBusters.Utility;
using VoxelBusters.NativePlugins;

namespace VoxelBusters.NativePlugins.Demo 
{
    public class BillingDemo : NPDisabledFeatureDemo
    {
        #region Fields
        #pragma warning disable
        #pragma warning restore
        #endregion
    }

}
