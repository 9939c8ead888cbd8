using Microsoft.VisualBasic.ApplicationServices;
using System;

namespace OculusTrayTool.My
{
    /// <summary>
    /// The application object: starts the program with FrmMain as its main form.
    /// </summary>
    internal class MyApplication : WindowsFormsApplicationBase
    {
        [STAThread]
        public static void Main(string[] args)
        {
            MyProject.Application.Run(args);
        }

        protected override void OnCreateMainForm()
        {
            MainForm = MyProject.Forms.FrmMain;
        }
    }

    /// <summary>
    /// VB's My object: the application and the forms' default instances.
    /// </summary>
    internal static class MyProject
    {
        public static readonly MyApplication Application = new MyApplication();

        public static readonly MyForms Forms = new MyForms();

        internal sealed class MyForms
        {
            private FrmMain m_FrmMain;
            private frmLibrary m_frmLibrary;

            public FrmMain FrmMain
            {
                get { return m_FrmMain ?? (m_FrmMain = new FrmMain()); }
            }

            public frmLibrary frmLibrary
            {
                get { return m_frmLibrary ?? (m_frmLibrary = new frmLibrary()); }
            }
        }
    }
}
