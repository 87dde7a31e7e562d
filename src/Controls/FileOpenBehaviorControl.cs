/*
 * Shows one open-extension handler as a group titled with its friendly name. It lists the
 * extensions from the handler type's ExtensionHandlerAttribute and offers the handler's supported
 * file-open behaviors in a combo box. The constructor preselects the behavior the view model has
 * stored, falling back to the handler default, and each later selection writes its key back to the
 * view model for that handler.
 */
using System;
using System.Collections.Generic;
using Connectivity.Request.Document.Currency.ExtensionHandler;
using Connectivity.Explorer.Document.ViewModel;

namespace Connectivity.Explorer.Document.Controls
{
    public partial class FileOpenBehaviorControl : DevExpress.XtraEditors.XtraUserControl
    {
        private IOpenExtensionHandler m_handler;
        private FileOpenBehavior m_viewModel;

        public FileOpenBehaviorControl( IOpenExtensionHandler openExtensionHandler, FileOpenBehavior viewModel )
        {
            m_handler = openExtensionHandler;
            m_viewModel = viewModel;
            // InitializeComponent must run first, since it creates the combo box and labels that
            // the next lines fill.
            InitializeComponent();
            PopulateComboBox();
            groupBox1.Text = m_handler.GetFriendlyName();
            labelFileTypes.Text = string.Join( ", ", GetSupportedExtensions( m_handler ) );
        }

        private void PopulateComboBox()
        {
            string configuredKey = m_viewModel.GetHandlerConfiguredBehaviorKey( m_handler );
            bool configuredKeySupported = false;
            Dictionary<string, int> indexByKey = new Dictionary<string, int>();

            foreach( FileOpenBehaviorDefinition behavior in m_handler.GetSupportedFileOpenBehaviors() )
            {
                comboBoxFileOpenBehavior.Properties.Items.Add( behavior );
                indexByKey[behavior.Key] = comboBoxFileOpenBehavior.Properties.Items.Count - 1;
                // A configured key counts only if some supported behavior has it, ignoring case;
                // otherwise the handler default is chosen.
                if( string.Compare( behavior.Key, configuredKey, true ) == 0 )
                {
                    configuredKeySupported = true;
                }
            }

            string selectedKey = configuredKeySupported ? configuredKey : m_handler.GetDefaultFileOpenBehavior().Key;
            // If the chosen key is not among the listed behaviors, no item is selected.
            if( indexByKey.ContainsKey( selectedKey ) )
            {
                comboBoxFileOpenBehavior.SelectedIndex = indexByKey[selectedKey];
            }
        }

        private string[] GetSupportedExtensions( IOpenExtensionHandler openExtensionHandler )
        {
            Type handlerType = openExtensionHandler.GetType();
            object[] attributes = handlerType.GetCustomAttributes( typeof( ExtensionHandlerAttribute ), false );
            ExtensionHandlerAttribute attribute = (ExtensionHandlerAttribute)attributes[0];
            return attribute.SupportedExtensions;
        }

        private void comboBoxFileOpenBehavior_SelectedIndexChanged( object sender, EventArgs e )
        {
            // This also fires when PopulateComboBox sets SelectedIndex, so the initial selection
            // is written back to the view model.
            string key = ( (FileOpenBehaviorDefinition)comboBoxFileOpenBehavior.SelectedItem ).Key;
            m_viewModel.SetHandlerConfiguredBehaviorKey( m_handler, key );
        }
    }
}
