/*
 * Holds one row of a rename grid: a file's old and new base names, the extension split off the old
 * name, part-number flags and a numbering scheme. Settable properties go through SetProperty,
 * which raises PropertyChanged only when a value really changes, so a bound grid refreshes only
 * the edited cells. The constructor fills the fields directly and raises no events. FullOldName
 * and FullNewName rebuild full file names by appending the old name's extension to each base name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.IO;

using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Window;
using Connectivity.Application.VaultBase;
using Connectivity.Services.Document;
using Connectivity.Request.Foundation;
using Connectivity;
using Connectivity.Request.Document.Request;

using VDF = Autodesk.DataManagement.Client.Framework;
using VDFV = Autodesk.DataManagement.Client.Framework.Vault;


namespace Connectivity.Explorer.Document
{
    public class EnGridRecord : INotifyPropertyChanged
    {
        /// <summary>The names page's grid columns, by their index.</summary>
        public enum ColumnOrders { OLD_NAME, NEW_NAME, UPDATE_NUM }

        public event PropertyChangedEventHandler PropertyChanged;

        string m_oldName = string.Empty;
        string m_newName = string.Empty;
        string m_extension = string.Empty;
        bool m_supportsPartNumber = false;
        bool m_updatePartNumber = false;
        INumberingScheme m_numberingScheme;
        string m_newNameWithoutScheme;



        public string OldName
        {
            get
            {
                return m_oldName;
            }
        }

        public string NewName
        {
            get
            {
                return m_newName;
            }
            set
            {
                // Trimming happens before the comparison, so setting " A " over "A" raises no
                // event; the value must not be null, since Trim is called on it.
                this.SetProperty(ref m_newName, value.Trim());
            }
        }

        public string FullOldName
        {
            get
            {
                // An empty base name yields an empty full name even when an extension exists: for
                // ".ipt" the base name is empty and the extension is ".ipt", so this returns "".
                if (m_oldName.Length != 0)
                {
                    return m_oldName + m_extension;
                }

                return string.Empty;
            }
        }

        public virtual string FullNewName
        {
            get
            {
                if (m_newName.Length != 0)
                {
                    return m_newName + m_extension;
                }

                return string.Empty;
            }
        }

        public string Extension
        {
            get
            {
                return m_extension;
            }
        }

        public bool UpdatePartNumber
        {
            get
            {
                return m_updatePartNumber;
            }
            set
            {
                this.SetProperty(ref m_updatePartNumber, value);
            }
        }

        public bool SupportsPartNumber
        {
            get
            {
                return m_supportsPartNumber;
            }
            set
            {
                this.SetProperty(ref m_supportsPartNumber, value);
            }
        }

        public INumberingScheme NumberingScheme
        {
            get
            {
                return m_numberingScheme;
            }
            set
            {
                this.SetProperty(ref m_numberingScheme, value);
            }
        }

        public string NewNameWithoutScheme
        {
            get
            {
                return m_newNameWithoutScheme;
            }
            set
            {
                this.SetProperty(ref m_newNameWithoutScheme, value);
            }
        }

        public EnGridRecord(string oldName, string newName, bool supportsPartNumber, bool updatePartNumber)
        {
            // Path.GetExtension keeps the leading dot, so "Bracket.ipt" gives ".ipt", and this one
            // extension serves both the old and the new name.
            m_extension = Path.GetExtension(oldName);
            // to remove the name extension in the Dialog
            m_oldName = Path.GetFileNameWithoutExtension(oldName);
            // Any extension on newName is dropped: old "Bracket.ipt" with new "Bracket2.dwg" gives
            // NewName "Bracket2" and FullNewName "Bracket2.ipt".
            m_newName = Path.GetFileNameWithoutExtension(newName);

            m_supportsPartNumber = supportsPartNumber;
            m_updatePartNumber = updatePartNumber;
        }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            // Equality is by EqualityComparer<T>.Default; an equal value leaves the field alone,
            // raises nothing and returns false. CallerMemberName fills propertyName with the
            // calling property's name, such as "NewName".
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
