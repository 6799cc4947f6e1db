/*
 * Calls FileUploadServiceInterface.PrepareForUse before the CheckUpdate form starts the Windows
 * Forms message loop.
 */
using System;
using System.Windows.Forms;

namespace PrintMessengerPlus
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            FileUploadServiceInterface.PrepareForUse();
            Application.Run(new CheckUpdate());
        }
    }
}
