/*
 * An editable, bindable group record made of an id, a name and an expanded flag, with status flags
 * that are not serialized. It implements IEditableObject by saving a snapshot of the three data
 * fields in BeginEdit, restoring it through the property setters in CancelEdit, and dropping it in
 * EndEdit. Each setter raises PropertyChanged only when the value actually differs.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using JSD100MALib.Properties;

namespace JSD100MALib.Model
{
    [Serializable]
    public class Group : BindableObject, IEditableObject
    {
        /// <summary>
        /// A fixed id string. Every group made by CreateOverviewGroup carries it, so they all
        /// compare equal by Id.
        /// </summary>
        [NonSerialized]
        public static readonly string OverviewGroupId = "50935d4a-0225-4a2a-8f7f-1552de5ee40d";

        private string _id;
        private string _name;
        private bool _expanded;

        /// <summary>
        /// Snapshot for CancelEdit. A second BeginEdit overwrites it, so a cancel restores only the
        /// latest begin state.
        /// </summary>
        [NonSerialized]
        private Group _cachedCopy;
        [NonSerialized]
        private bool _isInEditMode;
        [NonSerialized]
        private bool _isNew = false;
        [NonSerialized]
        private bool _isRemoved = false;
        [NonSerialized]
        private bool _isModified = false;


        internal Group() { }
        /// <summary>
        /// Copies only the id, name and expanded state. The new, removed, modified and edit-mode
        /// flags start out false.
        /// </summary>
        public Group(Group group)
        {
            _id = group._id;
            _name = group._name;
            _expanded = group._expanded;
        }
        public Group(string name)
        {
            _id = Guid.NewGuid().ToString();
            _name = name;
            _expanded = true;
        }

        /// <summary>
        /// Gives the group an empty name and replaces the fresh GUID from the string constructor
        /// with the fixed overview id.
        /// </summary>
        internal static Group CreateOverviewGroup()
        {
            return new Group("") { _id = OverviewGroupId };
        }



        void IEditableObject.BeginEdit()
        {
            _cachedCopy = new Group();
            _cachedCopy._id = Id;
            _cachedCopy._name = Name;
            _cachedCopy._expanded = Expanded;

            IsInEditMode = true;
        }
        /// <summary>
        /// With no snapshot, such as a cancel without an earlier begin, the fields stay as they are
        /// and only edit mode is cleared.
        /// </summary>
        void IEditableObject.CancelEdit()
        {
            if (_cachedCopy != null)
            {
                Id = _cachedCopy.Id;
                Name = _cachedCopy.Name;
                Expanded = _cachedCopy.Expanded;
            }
            _cachedCopy = null;

            IsInEditMode = false;
        }
        /// <summary>
        /// Marks the group modified even when no field changed during the edit.
        /// </summary>
        void IEditableObject.EndEdit()
        {
            _cachedCopy = null;
            IsInEditMode = false;
            IsModified = true;
        }                       
        
        public string Id
        {
            get { return _id; }
            internal set
            {
                if (value != _id)
                {
                    _id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }
        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }
        public bool Expanded
        {
            get { return _expanded; }
            set
            {
                if (value != _expanded)
                {
                    _expanded = value;
                    RaisePropertyChanged("Expanded");
                }
            }
        }

        public bool IsNew
        {
            get { return _isNew; }
            set
            {
                if (value != _isNew)
                {
                    _isNew = value;
                    RaisePropertyChanged("IsNew");
                }
            }
        }
        public bool IsRemoved
        {
            get { return _isRemoved; }
            set
            {
                if (value != _isRemoved)
                {
                    _isRemoved = value;
                    RaisePropertyChanged("IsRemoved");
                }
            }
        }
        public bool IsModified
        {
            get { return _isModified; }
            set
            {
                if (value != _isModified)
                {
                    _isModified = value;
                    RaisePropertyChanged("IsModified");
                }
            }
        }
        public bool IsInEditMode
        {
            get { return _isInEditMode; }
            internal set
            {
                if (value != _isInEditMode)
                {
                    _isInEditMode = value;
                    RaisePropertyChanged("IsInEditMode");
                }
            }
        }
    }
}
