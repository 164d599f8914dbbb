/*
 * Brings loaded items in line with the running build's item definitions. When the saved version
 * string differs from the assembly's major.minor.build, each item found by name in
 * ItemFactory.Items takes that definition's VoxType and ItemId, and containers are walked
 * recursively. The result reports whether any item at any depth changed.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;

namespace SpaceMiner.IO
{
    public static class RemapUtil
    {
        private static string _assemblyVersion;
        /// <summary> returns the major.minor.build formatted version string </summary>
        public static string AssemblyVersion
        {
            get
            {
                // Built on first read and cached for every later call.
                if(_assemblyVersion == null)
                {
                    Version version = Assembly.GetExecutingAssembly().GetName().Version;
                    _assemblyVersion = string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
                }
                return _assemblyVersion;
            }
        }

        public static bool RemapItems(IList<BaseItem> items, string version)
        {
            if(version == AssemblyVersion)
                return false; //they are the same. remapping isn't needed.
            return RemapItems(items);//do the remaping
        }

        private static bool RemapItems(IList<BaseItem> items)
        {
            bool changedSomething = false;
            foreach(BaseItem item in items)
            {
                // Items whose name is not in ItemFactory.Items are left as they are, and their
                // contents are not visited either.
                if (ItemFactory.Items.ContainsKey(item.Name))
                {
                    var compare = ItemFactory.Items[item.Name];
                    var voxel = compare.VoxType;
                    short id = compare.ItemId;
                    if(item.VoxType != voxel || item.ItemId != id)
                    {
                        changedSomething = true;
                        item.VoxType = voxel;
                        item.ItemId = id;
                    }
                    var containment = item as Containment;
                    if(containment != null)
                        changedSomething |= RemapItems(containment.Items.ToList());//recursively remap inventory
                }
            }
            return changedSomething;
        }
    }
}
