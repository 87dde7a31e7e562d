using System;
using System.Collections;
using System.Drawing;
using Connectivity.Common;
using Connectivity.Explorer.Framework;
using Connectivity.Explorer.Framework.API;
using Connectivity.Services.Framework;
using Connectivity.Services.Job;
using Connectivity.Services.Job.Data;
using Conn = Autodesk.Connectivity.WebServices;

using Connectivity.ClientShared.Doc.API;
using Forms = System.Windows.Forms;

namespace Connectivity.Explorer.Document
{
    #region MessageBarController Class
    /// <summary>
    /// Shows the popup message bar for the current selection's restrictions, warnings taking
    /// precedence over information, blinks its icon for a short while, and opens a details dialog
    /// on click.
    /// </summary>
    public class MessageBarController
    {
        #region Member Variables

        private Forms.Timer m_PopupMessageBarTimer = new System.Windows.Forms.Timer();
        private int m_blinkTimes;
        /// <summary>
        /// At a 300 ms interval, 10 ticks give about three seconds of blinking before the timer
        /// stops.
        /// </summary>
        private int AllBlinkTimes = 10;
        private string m_warningMessage = string.Empty;
        private string m_infoMessage = string.Empty;
        private RestrictionType m_currentRestrictionType;
        private Common.PopupMessageBar m_popupMessageBar;
        private EntityRestrictionManager m_restrictionManager;

        #endregion Member Variables

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the Connectivity.Explorer.Document.MessageBarController class.
        /// </summary>
        /// <param name="popupMessageBar"> The popup message bar.</param>
        /// <param name="restrictionManager"> The entity restriction manager.</param>
        /// <param name="warningMessage"> The warning Message</param>
        public MessageBarController(Common.PopupMessageBar popupMessageBar, EntityRestrictionManager restrictionManager,
            string warningMessage)
        {
            m_warningMessage = warningMessage;
            // Defaults the information text; the four-argument constructor overwrites it
            // afterwards.
            m_infoMessage = Resource.permissionsCloakedObjectsShort;
            m_popupMessageBar = popupMessageBar;
            m_restrictionManager = restrictionManager;
            // Initialize the time to show popup message bar.
            m_PopupMessageBarTimer.Interval = 300;
            m_PopupMessageBarTimer.Tick += new EventHandler(popupMessageBarTimer_Tick);

            // Register an event handler to handle the event that the message bar is clicked.
            // Register an event handler to handle the event that the restriction changes after the selection changes.
            m_popupMessageBar.Click += new EventHandler(PopupMessageBarControl_Click);
            // Both handlers stay subscribed for the life of the bar and restriction manager;
            // nothing here unsubscribes them.
            m_restrictionManager.RestrictionsChanged += new EventHandler(m_restrictionManager_RestrictionsChanged);
        }

        /// <summary>
        /// Initializes a new instance of the Connectivity.Explorer.Document.MessageBarController class.
        /// </summary>
        /// <param name="popupMessageBar"> The popup message bar.</param>
        /// <param name="restrictionManager"> The entity restriction manager.</param>
        /// <param name="warningMessage"> The warning Message</param>
        /// <param name="infoMsg">The information Message</param>
        public MessageBarController(Common.PopupMessageBar popupMessageBar, EntityRestrictionManager restrictionManager,
            string warningMessage, string infoMsg)
            : this(popupMessageBar, restrictionManager, warningMessage)
        {
            m_infoMessage = infoMsg;
        }

        #endregion Constructor

        #region Event Handler
        /// <summary>
        /// Show the details of the restriction when the popup message bar is clicked.
        /// </summary>
        /// <param name="sender"> The sender of the message box.</param>
        /// <param name="e"> The arguments.</param>
        private void PopupMessageBarControl_Click(object sender, EventArgs e)
        {
            ShowRestrictionDialog();
        }

        /// <summary>
        /// Blink the icon of the popup message box.
        /// </summary>
        /// <param name="sender"> The sender of the timer.</param>
        /// <param name="e"> The arguments.</param>
        private void popupMessageBarTimer_Tick(object sender, EventArgs e)
        {
            BlinkIconOnMessageBar();
        }

        /// <summary>
        /// Update the message bar when the restriction changes.
        /// </summary>
        /// <param name="sender"> The sender of the event.</param>
        /// <param name="e"> The arguments.</param>
        private void m_restrictionManager_RestrictionsChanged(object sender, EventArgs e)
        {
            // Warnings are checked first, so when both kinds are present only the warning message
            // is shown.
            if (m_restrictionManager.HasWarnings())
            {
                ShowPopupMessageBar(RestrictionType.Warning, m_warningMessage);
            }
            else if (m_restrictionManager.HasInfos())
            {
                ShowPopupMessageBar(RestrictionType.Information, m_infoMessage);
            }
            else
            {
                HidePopupMessageBar();
            }
        }
        #endregion Event Handler

        #region PopupMessageBar

        /// <summary>
        /// Show the popup message bar.
        /// </summary>
        /// <param name="type">The type of restriction.</param>
        /// <param name="message">The message to show.</param>
        private void ShowPopupMessageBar(RestrictionType type, string message)
        {
            // Skips redisplay when the bar already shows the same type and text, so repeated
            // RestrictionsChanged events do not restart the blinking.
            if (!(((Forms.Control)m_popupMessageBar).Visible && m_currentRestrictionType == type && m_popupMessageBar.Message == message))
            {
                // The type must be set before reading CurrentWaringImage, which picks its image
                // from it.
                m_currentRestrictionType = type;
                m_popupMessageBar.Image = CurrentWaringImage;
                m_popupMessageBar.Message = message;
                m_popupMessageBar.ResizeParent = true;
                ((Forms.Control)m_popupMessageBar).Visible = true;
                m_popupMessageBar.Show();
                BlinkPopUpMessageBar();
            }
        }

        /// <summary>
        /// Hide the popup message bar.
        /// </summary>
        private void HidePopupMessageBar()
        {
            if (((Forms.Control)m_popupMessageBar).Visible)
            {
                ((Forms.Control)m_popupMessageBar).Visible = false;
                m_popupMessageBar.Hide();
            }
        }

        /// <summary>
        /// Blink the popup message box to notify the restriction.
        /// </summary>
        private void BlinkPopUpMessageBar()
        {
            // Stopping before starting restarts the timer cleanly, but m_blinkTimes is not reset,
            // so a restart mid-blink runs only the remaining ticks.
            if (m_PopupMessageBarTimer.Enabled)
            {
                m_PopupMessageBarTimer.Stop();
            }
            m_PopupMessageBarTimer.Start();
        }

        /// <summary>
        /// Blink the icon on the message box to notify the restriction.
        /// </summary>
        private void BlinkIconOnMessageBar()
        {
            m_blinkTimes++;

            // To avoid the blinking to go across the whole program
            // after reaches a certain value, the blink gets stopped.
            if (m_blinkTimes >= AllBlinkTimes)
            {
                m_popupMessageBar.Image = null;
                m_PopupMessageBarTimer.Stop();
                m_blinkTimes = 0;
            }

            // To make the icon blink.
            if (m_popupMessageBar.Image == null)
            {
                m_popupMessageBar.Image = CurrentWaringImage;
            }
            else
            {
                m_popupMessageBar.Image = null;
            }
        }

        /// <summary>
        /// Show the dialog to show the details of the restrictions when the popup message bar is clicked.
        /// </summary>
        private void ShowRestrictionDialog()
        {
            // The restriction pairs are copied into an ArrayList; with no pairs the click does
            // nothing.
            ArrayList restrictionArray = new ArrayList();
            restrictionArray.AddRange(m_restrictionManager.GetRestrictionReasonPairs()); 
            if (restrictionArray.Count > 0)
            {
                using (RestrictionsDialog dlg = new RestrictionsDialog(restrictionArray))
                {
                    dlg.ItemsDisplay = true;
                    dlg.SetMessagesExplicit(ExplorerApp.Application.Title,
                        m_popupMessageBar.Message,
                        string.Empty,
                        Resource.RestrictionsDialog_promptText);
                    dlg.Type = CurrentRestrictionDialogType;
                    // The default button configuration is the enum's zero value.
                    dlg.Buttons = default(RestrictionsDialog.ButtonConfiguration);
                    dlg.ShowDialog();
                }
            }
        }

        #endregion PopupMessageBar

        #region Get The Resource

        /// <summary>
        /// Gets the current Warning image based on the current type of the restriction.
        /// </summary>
        private System.Drawing.Image CurrentWaringImage
        {
            get
            {
                // None and any unknown type produce no image, which also makes the blink toggle
                // alternate between no image and no image.
                switch (m_currentRestrictionType)
                {
                    case RestrictionType.Information:
                        return FrameworkImages.GetImage(FrameworkImages.ImageIds16.Information16);

                    case RestrictionType.Warning:
                        return FrameworkImages.GetImage(FrameworkImages.ImageIds16.Warning16);

                    case RestrictionType.None:
                        return null;

                    default:
                        return null;
                }
            }
        }

        private RestrictionsDialog.DialogType CurrentRestrictionDialogType
        {
            get
            {
                // Everything except Warning, including None, opens as a notification dialog.
                switch (m_currentRestrictionType)
                {
                    case RestrictionType.Information:
                        return RestrictionsDialog.DialogType.Notification;
                    case RestrictionType.Warning:
                        return RestrictionsDialog.DialogType.Warning;
                    case RestrictionType.None:
                        return RestrictionsDialog.DialogType.Notification;
                    default:
                        return RestrictionsDialog.DialogType.Notification;
                }
            }
        }

        #endregion Get The Resource
    }
    #endregion MessageBarController Class
}
