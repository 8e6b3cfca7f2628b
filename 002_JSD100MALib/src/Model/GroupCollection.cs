/*
 * Observable list of Group items whose Clone returns a new collection holding, in the same order,
 * a new Group built by the Group copy constructor from each item.
 */
#define NO_LOCKING

using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace JSD100MALib.Model
{
    [Serializable]
    public class GroupCollection : ObservableCollection<Group>, ICloneable
    {
        public GroupCollection()
        {
        }

        public object Clone()
        {
            GroupCollection newGroups = new GroupCollection();

            foreach (Group grp in this)
            {
                newGroups.Add(new Group(grp));
            }

            return newGroups;
        }
    }
}
