/*
 * Checks edited property values for the document edit-properties grid and decides which cells may
 * be edited. The static ValidatePropertyEdit test-parses a string against a CLR type and returns a
 * resource-formatted message on failure. The IPropertyEditor overload maps a grid definition's
 * data type to a CLR type and forwards to it. IsPropertyEditable reads the shared
 * EditPropertiesDataModel, whose table rows record, per explorer object, whether new properties
 * may be created.
 */
using System;
using System.Windows.Forms;

using DevExpress.XtraGrid;
using DevExpress.XtraEditors;

using Connectivity.Explorer.Framework;
using Connectivity.Services.Document;

namespace Connectivity.Explorer.Document
{
	public class EditPropertiesEditor : IPropertyEditor
	{
		/// <summary>
		/// Shared with EditPropertiesPropertyProvider, which passes its own model into the
		/// constructor, so the table rows it fills during value retrieval are the ones
		/// IsPropertyEditable reads.
		/// </summary>
		EditPropertiesDataModel m_dataModel;
		public EditPropertiesEditor(EditPropertiesDataModel dataModel)
		{
			m_dataModel = dataModel;
        }

        /// <summary>
        /// Parses valueString only to test it, and the parsed value is dropped. Each numeric type
        /// has two failure paths: OverflowException gives the range message with that type's
        /// MinValue and MaxValue, and any other exception (bad format, null string) gives the
        /// numeric-field message naming valueName. For example, with typeof(byte), "300" reports
        /// the range 0 to 255, while "abc" reports the field error. Types other than the eight
        /// listed get no check, so a string property always passes.
        /// </summary>
        public static bool ValidatePropertyEdit(Type valueType,
                                                       string valueString,
                                                       string valueName,
                                                       out string errorMessage)
        {
            // Stays empty on success and for unchecked types.
            errorMessage = string.Empty;

            if (valueType == typeof(byte))
            {
                try
                {
                    byte.Parse(valueString);
                }
                catch (OverflowException)
                {
                    errorMessage = Utilities.ResourceUtil.Format("editPropertiesOutsideRangeError", byte.MinValue, byte.MaxValue);
                    return false;
                }
                catch
                {
                    errorMessage = Utilities.ResourceUtil.Format("editPropertiesNumericFieldError", valueName);
                    return false;
                }
            }
            else if (valueType == typeof(short))
            {
                try
                {
                    short.Parse(valueString);
                }
                catch (OverflowException)
                {
                    errorMessage = Utilities.ResourceUtil.Format("editPropertiesOutsideRangeError", short.MinValue, short.MaxValue);
                    return false;
                }
                catch
                {
                    errorMessage = Utilities.ResourceUtil.Format("editPropertiesNumericFieldError", valueName);
                    return false;
                }
            }
            else if (valueType == typeof(int))
            {
                try
                {
                    int.Parse(valueString);
                }
                catch (OverflowException)
                {
                    errorMessage = Utilities.ResourceUtil.Format("editPropertiesOutsideRangeError", int.MinValue, int.MaxValue);
                    return false;
                }
                catch
                {
                    errorMessage = Utilities.ResourceUtil.Format("editPropertiesNumericFieldError", valueName);
                    return false;
                }
            }
            else if (valueType == typeof(long))
            {
                try
                {
                    long.Parse(valueString);
                }
                catch (OverflowException)
                {
                    errorMessage = Utilities.ResourceUtil.Format("editPropertiesOutsideRangeError", long.MinValue, long.MaxValue);
                    return false;
                }
                catch
                {
                    errorMessage = Utilities.ResourceUtil.Format("editPropertiesNumericFieldError", valueName);
                    return false;
                }
            }
            else if (valueType == typeof(float))
            {
                try
                {
                    float.Parse(valueString);
                }
                catch (OverflowException)
                {
                    errorMessage = Utilities.ResourceUtil.Format("editPropertiesOutsideRangeError", float.MinValue, float.MaxValue);
                    return false;
                }
                catch
                {
                    errorMessage = Utilities.ResourceUtil.Format("editPropertiesNumericFieldError", valueName);
                    return false;
                }
            }
            else if (valueType == typeof(double))
            {
                try
                {
                    double.Parse(valueString);
                }
                catch (OverflowException)
                {
                    errorMessage = Utilities.ResourceUtil.Format("editPropertiesOutsideRangeError", double.MinValue, double.MaxValue);
                    return false;
                }
                catch
                {
                    errorMessage = Utilities.ResourceUtil.Format("editPropertiesNumericFieldError", valueName);
                    return false;
                }
            }
            else if (valueType == typeof(DateTime))
            {
                // DateTime and bool have no range message, so every parse failure maps to one
                // message that names the field.
                try
                {
                    DateTime.Parse(valueString);
                }
                catch
                {
                    errorMessage = Utilities.ResourceUtil.Format("editPropertiesInvalideDateTime", valueName);
                    return false;
                }
            }
            else if (valueType == typeof(bool))
            {
                try
                {
                    // bool.Parse accepts only "True" or "False" in any letter case, with
                    // surrounding white space allowed, so "1" or "yes" fail here.
                    bool.Parse(valueString);
                }
                catch
                {
                    errorMessage = Utilities.ResourceUtil.Format("editPropertiesInvalideBoolean", valueName);
                    return false;
                }
            }
            // Reached both when parsing succeeded and when valueType matched none of the branches.
            return true;
        }
        #region IPropertyEditor Members

        /// <summary>
        /// The definition is downcast to the Framework PropertyDefinition, its DataType is turned
        /// into a CLR type, and editValue is validated through its ToString() text.
        /// </summary>
        public bool ValidatePropertyEdit(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition definition, object editValue, ref string errorText)
		{
            PropertyDefinition propDef = (PropertyDefinition)definition;
            string errorMessage = string.Empty;

            if (!ValidatePropertyEdit(Connectivity.Explorer.Framework.PropertyDefinition.GetPropertyDefinitionType(propDef.DataType),editValue.ToString(),propDef.Name,out errorMessage))
            {
                // errorText is a ref argument, so a failure with an empty message keeps the
                // caller's earlier text rather than blanking it.
                if (errorMessage != string.Empty)
                {
                    errorText = errorMessage;
                }
                return false;
            }
			return true;
		}

        /// <summary>
        /// A cell is editable unless its key is the one EditPropertiesGridState pins as a read-only
        /// column, or its object's table row forbids property creation and the data model has no
        /// existing item for that key. Objects with no table row are treated as editable.
        /// </summary>
        public bool IsPropertyEditable(IExplorerObject explorerObject, Connectivity.Request.Foundation.Currency.PropertyDefinition definition)
        {
            PropertyDefinition propDef = (PropertyDefinition)definition;
            if (propDef.Key == "0!84f067ca-dcfb-4864-b2bd-7a5671bf553a!nvarchar")
                return false;

            EditPropertiesDataModel.TableRow tr = m_dataModel.TableRows[explorerObject] as EditPropertiesDataModel.TableRow;
            if (null != tr)
            {
                // When creation is blocked, only keys for which GetPropertyItem returns a wrapper
                // stay editable; a non-File object is passed to that lookup as null.
                if (!tr.AllowPropertyCreation)
                {
                    EditPropertiesDataModel.PropertyItemWrapper wrapper = m_dataModel.GetPropertyItem(explorerObject as File, propDef.Key);
                    if (null == wrapper)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public void InitializePropertyEdit(IExplorerObject explorerObject, PropertyDefinition propDef, BaseEdit editor)
        {
            
        }

        #endregion

	}
}
