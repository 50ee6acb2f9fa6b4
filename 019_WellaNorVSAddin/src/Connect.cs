/*
 * Adds one command to the Visual Studio Tools menu and runs it. Setup runs once, in the UI setup
 * connect mode, and registers the command with a button control; later, Visual Studio asks
 * QueryStatus whether the command is available and calls Exec to run it. Both compare the name
 * they receive with CommandName. Exec opens a modal window that receives the automation object
 * stored by OnConnection.
 */
namespace WellaNor.VS.Addin
{
    using System;

    using EnvDTE;

    using EnvDTE80;

    using Extensibility;

    using Microsoft.VisualStudio.CommandBars;

    /// <summary>
    /// The add-in object Visual Studio creates (registered by WellaNor.VS.Addin.AddIn): on UI setup
    /// it adds the named command CreateWorkFlowTemplate with a control on the Tools menu, and
    /// running that command opens the MainWindow on the IDE's automation object.
    /// </summary>
    public class Connect : IDTExtensibility2, IDTCommandTarget
    {
        /// <summary>
        /// Set on every connection, in any mode, because Exec later passes it to the window.
        /// </summary>
        private DTE2 applicationObject;

        private AddIn addInInstance;

        /// <summary>Visual Studio names an add-in command by the add-in's class and the command's short name.</summary>
        private string CommandName
        {
            get { return string.Format("{0}.{1}", this.GetType().FullName, Resources.Addin_CommandShortName); }
        }

        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            this.applicationObject = (DTE2)application;
            this.addInInstance = (AddIn)addInInst;
            // Only the UI setup connection creates the command and menu control; every other
            // connect mode only keeps the two references.
            if (connectMode != ext_ConnectMode.ext_cm_UISetup)
            {
                return;
            }

            // An empty array of context GUIDs passes no UI contexts to the command.
            object[] contextGuids = new object[] { };
            CommandBar menuBar = ((CommandBars)this.applicationObject.CommandBars)["MenuBar"];
            CommandBarPopup toolsPopup = (CommandBarPopup)menuBar.Controls["Tools"];
            try
            {
                // The status flags are Supported and Enabled, added together, and the command
                // shows both picture and text as a button.
                Command command = ((Commands2)this.applicationObject.Commands).AddNamedCommand2(
                    this.addInInstance,
                    Resources.Addin_CommandShortName,
                    Resources.Addin_CommandDisplayText,
                    Resources.Addin_CommandDescription,
                    true,
                    59,
                    ref contextGuids,
                    (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled,
                    (int)vsCommandStyle.vsCommandStylePictAndText,
                    vsCommandControlType.vsCommandControlTypeButton);
                // Position 1 puts the control first in the Tools menu.
                command.AddControl(toolsPopup.CommandBar, 1);
            }
            catch (ArgumentException)
            {
                // the command exists from an earlier setup
            }
        }

        /// <summary>
        /// The handlers below have nothing to do at these points; the interface requires them.
        /// </summary>
        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
        }

        public void OnAddInsUpdate(ref Array custom)
        {
        }

        public void OnStartupComplete(ref Array custom)
        {
        }

        public void OnBeginShutdown(ref Array custom)
        {
        }

        public void QueryStatus(string cmdName, vsCommandStatusTextWanted neededText, ref vsCommandStatus statusOption, ref object commandText)
        {
            // Any other command, or a call that asks for text, leaves statusOption as Visual
            // Studio passed it in.
            if (neededText == vsCommandStatusTextWanted.vsCommandStatusTextWantedNone && cmdName == this.CommandName)
            {
                statusOption = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
            }
        }

        public void Exec(string cmdName, vsCommandExecOption executeOption, ref object variantIn, ref object variantOut, ref bool handled)
        {
            // Set to false first, so commands this add-in does not own are reported as unhandled.
            handled = false;
            if (executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault && cmdName == this.CommandName)
            {
                // ShowDialog is modal, so handled is set only after the window closes.
                new MainWindow(this.applicationObject).ShowDialog();
                handled = true;
            }
        }
    }
}
