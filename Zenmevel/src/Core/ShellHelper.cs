/*
 * Lists file-extension keys from HKEY_CLASSES_ROOT and asks the shell's COM association object
 * whether a file or extension has an open command. GetFileExtensions is a plain registry listing.
 * HasAssociation creates the object from CLSID_QueryAssociations, initialises it for the input and
 * reads the command string through the private IAssociationQuery interface. The nested enums
 * supply that interface's flag and selector values.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Zenmevel.Core
{
    internal class ShellHelper
    {
        private static Guid CLSID_QueryAssociations = new Guid("A07034FD-6CAA-4954-AC3F-97A27216F98A");
        private static Guid IID_IQueryAssociations = new Guid("C46CA590-3C3F-11D2-BEE6-0000F805CA57");

        [Flags]
        enum AssocFlags
        {
            Init_NoRemapClsid = 0x00000001,
            Init_ByExeName = 0x00000002,
            /// <summary>
            /// Shares 0x2 with Init_ByExeName, so either name yields the same bit.
            /// </summary>
            Open_ByExeName = 0x00000002,
            Init_DefaultToStar = 0x00000004,
            Init_DefaultToFolder = 0x00000008,
            NoUserSettings = 0x00000010,
            NoTruncate = 0x00000020,
            Verify = 0x00000040,
            RemapRunDll = 0x00000080,
            NoFixUps = 0x00000100,
            IgnoreBaseClass = 0x00000200,
            Init_IgnoreUnknown = 0x00000400
        }

        enum AssocStringType
        {
            Command = 1,
            Executable,
            FriendlyDocName,
            FriendlyAppName,
            NoOpen,
            ShellNewValue,
            DDECommand,
            DDEIfExec,
            DDEApplication,
            DDETopic,
            InfoTip,
            QuickTip,
            TileInfo,
            ContentType,
            DefaultIcon,
            ShellExtension
        }

        enum AssocKeyType
        {
            ShellExecClass = 1,
            App,
            Class,
            BaseClass
        }

        enum AssocDataType
        {
            MsiDescriptor = 1,
            NoActivateHandler,
            QueryClassStore,
            HasPerUserAssoc,
            EditFlags,
            Value
        }

        public static string[] GetFileExtensions()
        {
            // Keeps only names that start with '.', lowercased, so ".TXT" becomes ".txt"; names
            // without a leading dot are dropped.
            var openWithEntryNames = Registry.ClassesRoot
                .GetSubKeyNames()
                .Where(file => file?.Length >= 1 && file[0] == '.')
                .Select(ext => ext.ToLowerInvariant())
                .ToArray();

            return openWithEntryNames;
        }

        public static bool HasAssociation(string file)
        {
            try
            {
                IAssociationQuery association = (IAssociationQuery)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID_QueryAssociations));
                association.Init(AssocFlags.Init_DefaultToStar, file, UIntPtr.Zero, IntPtr.Zero);

                int pcchOut = 0;

                // The first call passes no buffer, so pcchOut receives the required length; a
                // length of 0 returns false without a second call.
                association.GetString(AssocFlags.NoTruncate, AssocStringType.Command, null, null, ref pcchOut);

                if (pcchOut > 0)
                {
                    StringBuilder result = new StringBuilder(pcchOut);
                    // The second call fills a buffer whose capacity is the length reported by the
                    // first call.
                    association.GetString(AssocFlags.NoTruncate, AssocStringType.Command, null, result, ref pcchOut);

                    return result.ToString().Length > 0;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Method order must match the COM vtable; GetEnum takes no parameters and is never called,
        /// but removing or reordering any member would shift the slots the other calls use.
        /// </summary>
        [ComImport, Guid("c46ca590-3c3f-11d2-bee6-0000f805ca57"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IAssociationQuery
        {
            void Init([In] AssocFlags flags, [In, MarshalAs(UnmanagedType.LPWStr)] string pszAssoc, [In] UIntPtr hkProgid, [In] IntPtr hwnd);
            void GetString([In] AssocFlags flags, [In] AssocStringType str, [In, MarshalAs(UnmanagedType.LPWStr)] string pszExtra, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszOut, [In, Out] ref int pcchOut);
            void GetKey([In] AssocFlags flags, [In] AssocKeyType key, [In, MarshalAs(UnmanagedType.LPWStr)] string pszExtra, out UIntPtr phkeyOut);
            void GetData([In] AssocFlags flags, [In] AssocDataType data, [In, MarshalAs(UnmanagedType.LPWStr)] string pszExtra, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4), Out] out byte[] pvOut, [In, Out] ref int pcbOut);
            void GetEnum();
        }
    }
}
