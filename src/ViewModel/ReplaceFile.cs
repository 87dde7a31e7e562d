/*
 * Checks whether a file chosen to replace another file may be used, in two forms.
 * ReplaceFileValidator works from a selection dialog result, shows any failure in an error box and
 * returns false. ReplaceFile checks a given file version and returns the failure text through an
 * out parameter without showing anything. Both run the same checks in order: the replacement must
 * be found by its path, must not be the original file, and must have the same extension (ignoring
 * case) or a related Office extension. Only after these pass is an optional caller-supplied rule
 * consulted, and it refuses by returning non-empty text.
 */
using Autodesk.DataManagement.Client.Framework.Forms;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Results;

using Connectivity.Services.Document;
using Connectivity.Request.Document.Currency;
using Connectivity.Explorer.Document;
using Connectivity.Application.VaultBase;

using File = Connectivity.Services.Document.File;
using Folder = Connectivity.Services.Document.Folder;
using System.IO;
using System;
using System.Collections.Generic;

namespace Connectivity.Explorer.Document.ViewModel
{
    /// <summary>
    /// Validator for file replacement.
    /// </summary>
    public class ReplaceFileValidator : IDisposable
    {
        #region -- Members --
        /// <summary>
        /// The file being replaced; its master id and name are compared against the selection.
        /// </summary>
        Connectivity.Services.Document.File m_originalFile;
        /// <summary>
        /// Optional; when set, the selection must be in this folder or one of its subfolders, and
        /// null skips that check.
        /// </summary>
        Connectivity.Services.Document.Folder m_coneFolder;
        /// <summary>
        /// Optional extra rule called with the original file, the selected file and its folder; a
        /// null or empty result lets the selection pass.
        /// </summary>
        Func<File, File, Folder, string> m_validatorCallback;
        #endregion

        /// <summary>
        /// The four constructors differ only in whether they set the optional cone folder and
        /// callback; whatever is not passed stays null and its check is skipped.
        /// </summary>
        public ReplaceFileValidator(File originalFile)
        {
            m_originalFile = originalFile;
        }

        public ReplaceFileValidator(File originalFile, Folder coneFolder)
        {
            m_originalFile = originalFile;
            m_coneFolder = coneFolder;
        }

        public ReplaceFileValidator(File originalFile, Func<File, File, Folder, string> validatorCallback)
        {
            m_originalFile = originalFile;
            m_validatorCallback = validatorCallback;
        }

        public ReplaceFileValidator(File originalFile, Folder coneFolder, Func<File, File, Folder, string> validatorCallback)
        {
            m_originalFile = originalFile;
            m_coneFolder = coneFolder;
            m_validatorCallback = validatorCallback;
        }

        /// <summary>
        /// Validates the selected file.
        /// </summary>
        /// <param name="results">The results.</param>
        /// <returns></returns>
        public bool ValidateSelectedFile(SelectEntityResults results)
        {
            string errorMessage = string.Empty;
            Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration vdfFile = null;

            // A null selection falls through with vdfFile still null and ends in the
            // no-file-selected error below.
            if (results.SelectedEntities != null)
            {
                System.Collections.Generic.List<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity> selectedFiles = new System.Collections.Generic.List<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity>(results.SelectedEntities);
                // Only one entity may be picked; two or more are refused before any type check.
                if (selectedFiles.Count > 1)
                {
                    Library.ShowError(Resource.replaceFileMultipleFilesSelectedValidationError, Resource.replaceFileCaption);
                    return false;
                }

                // With at most one entity left, it is kept only if it is a file iteration, so
                // picking a folder leaves vdfFile null.
                foreach (Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity entity in results.SelectedEntities)
                {
                    if (entity is Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration)
                    {
                        vdfFile = entity as Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration;
                    }
                }
            }

            if (vdfFile != null)
            {
                Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder vdfFolder = vdfFile.Parent;

                File selectedFile = VdfCurrencyConverterUtil.ConvertVdfFileToExplorerFile(vdfFile);
                Folder selectedFolder = VdfCurrencyConverterUtil.ConvertVdfFolderToExplorerFolder(vdfFolder);
                VirtualFolder virtualFolderForOrigFile = null;
                VirtualFolder virtualFolderOfSelectedFile = null;

                // The virtual folders are built only when a cone is set; otherwise they stay null,
                // and the cone branch below is never reached because the m_coneFolder != null test
                // short-circuits it.
                if (m_coneFolder != null)
                {
                    virtualFolderForOrigFile = VirtualFolder.FromVirtualFolderPath(m_coneFolder.FullName);
                    virtualFolderOfSelectedFile = VirtualFolder.FromVirtualFolderPath(selectedFolder.FullName);
                }

                // Looks the selection up by rebuilding its path from the parent folder's full name
                // and the entity name; if nothing is found, the selection is refused.
                if (RequestWrapper.FindFileByPath(
                        VirtualFolder.FromVirtualFolderPath(vdfFolder.FullName).AddFileNameToPath(vdfFile.EntityName)
                        ) == null)
                {
                    errorMessage = Resource.copyDesignReplaceSelectedFile;
                }
                else if (vdfFile.EntityMasterId == m_originalFile.MasterId)
                {
                    // A matching master id means the selection is a version of the original file
                    // itself.
                    errorMessage = Resource.replaceSameFile;
                }
                else if (m_coneFolder != null &&
                            !virtualFolderForOrigFile.Equals(virtualFolderOfSelectedFile) &&
                            !virtualFolderForOrigFile.IsParentFolderOf(virtualFolderOfSelectedFile))
                {
                    // Equal or descendant folders pass; for example, with cone A a file in A/B
                    // passes, while one in C is refused and the cone path goes into the message.
                    errorMessage = string.Format(Resource.replaceFileOutOfConeValidationError, m_coneFolder.FullName);
                }
                else
                {
                    string origExt = System.IO.Path.GetExtension(m_originalFile.Name);
                    string replaceExt = System.IO.Path.GetExtension(vdfFile.EntityName);

                    // string.Compare with ignoreCase true treats .DWG and .dwg as equal; differing
                    // extensions still pass if FileUtils.IsSameTypeOfficeFiles accepts the pair.
                    if (string.Compare(origExt, replaceExt, true) != 0 && !FileUtils.IsSameTypeOfficeFiles(origExt, replaceExt))
                    {
                        // it's not valid to replace a file with one of different type of extension
                        errorMessage = Resource.replaceDiffExtension;
                    }
                    else
                    {
                        if (m_validatorCallback != null)
                        {
                            // if there's any custom validation rule, then apply it here
                            errorMessage = m_validatorCallback.Invoke(m_originalFile, selectedFile, selectedFolder);
                        }
                    }
                }
            }
            else
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(Resource.noFileSelectedError, Resource.noFileSelectedTitle);
                return false;
            }

            // Every failure except multiple selection and no selection, which return early, is
            // shown here under the replace caption.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                Autodesk.DataManagement.Client.Framework.Forms.Library.ShowError(errorMessage, Resource.replaceFileCaption);
                return false;
            }

            return true;
        }

        public void Dispose()
        {
            // Only the callback reference is dropped; the file and folder fields are kept.
            m_validatorCallback = null;
        }
    }

    /// <summary>
    /// Handle replacing a file with another one
    /// </summary>
    public class ReplaceFile : IDisposable
    {
        #region Public Delegates

        /// <summary>
        /// Signature of the custom rule: return string.Empty to accept, or any other text as the
        /// reason for refusing.
        /// </summary>
        public delegate string OnValidateReplaceFile(File origFile, File replaceFile, Folder replaceFolder);

        #endregion

        #region Public Events

        /// <summary>
        /// A public delegate field rather than an event, so callers assign or replace it directly;
        /// null skips the custom rule.
        /// </summary>
        public OnValidateReplaceFile ValidateReplaceFile;

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns true only when restriction ends as string.Empty; a null replacement returns
        /// false and leaves restriction empty.
        /// </summary>
        public bool ValidateSelectedFile(Connectivity.Services.Document.FileVersion replacement, Connectivity.Services.Document.File originalFile, VirtualFolder virtualFolderForReplacement, out string restriction)
        {
            restriction = string.Empty;
            if (replacement != null)
            {
                // The replacement must be found by its name under virtualFolderForReplacement.
                if (RequestWrapper.FindFileByPath(virtualFolderForReplacement.AddFileNameToPath(replacement.Name)) == null)
                {
                    restriction = Resource.copyDesignReplaceSelectedFile;
                }
                else if (replacement.File.Equals(originalFile))
                {
                    restriction = Resource.replaceSameFile;
                }
                else
                {
                    string origFileExt = Path.GetExtension(originalFile.Name);
                    string selectedCopyOfDesign = Path.GetExtension(replacement.Name);

                    if (String.Compare(origFileExt, selectedCopyOfDesign, true) != 0 && !FileUtils.IsSameTypeOfficeFiles(origFileExt, selectedCopyOfDesign))
                    {
                        // it's not valid to replace a file with one of different type of extension
                        restriction = Resource.replaceDiffExtension;
                    }
                    else if (ValidateReplaceFile != null)
                    {

                        // The custom rule runs once for each parent folder of the replacement and
                        // stops at the first folder it accepts. If every folder is refused, the
                        // text from the last one is kept. A file with no parent folders passes.
                        Folder[] parentFolders = replacement.File.ParentFolders(ConnectionManager.Instance.Connection);
                        foreach (Folder folder in parentFolders)
                        {
                            // if there's any custom validation rule, then apply it here
                            restriction = ValidateReplaceFile(originalFile, replacement.File, folder);
                            // Only an exact empty string counts as acceptance; a null result keeps
                            // the loop going and ends as a refusal.
                            if (restriction == string.Empty)
                            {
                                break;
                            }
                        }
                    }
                }
                return restriction == string.Empty ? true : false;
            }
            return false;
        }

        #endregion

        #region Public Members

        public void Dispose()
        {
            // Drops the custom rule so that later calls skip it.
            ValidateReplaceFile = null;
        }

        #endregion
    }
}
