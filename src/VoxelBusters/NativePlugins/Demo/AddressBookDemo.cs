/*
 * Declares an address-book demo class based on NPDisabledFeatureDemo, holding row and column
 * sizes, a 50-contact render cap, contact records, their pictures and a scroll view.
 */
using UnityEngine;
using VoxelBusters.Utility;
using VoxelBusters.NativePlugins;

namespace VoxelBusters.NativePlugins.Demo
{
    public class AddressBookDemo : NPDisabledFeatureDemo
    {
        #region Fields
        #pragma warning disable
        private float       m_eachColumnWidth;
        private float       m_eachRowHeight = 150f;
        private int         m_maxContactsToRender = 50;
        private AddressBookContact[]    m_contactsInfo;
        private Texture[]               m_contactPictures;
        private GUIScrollView           m_contactsScrollView;
        #pragma warning restore
        #endregion
    }

}
