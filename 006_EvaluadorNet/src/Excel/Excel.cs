/*
 * Declares a small subset of Excel's COM interfaces: enough to start Excel, open and close
 * workbooks, and read or set a workbook's Subject without a full interop assembly. Each interface
 * is ComImport with its COM interface's Guid, and TypeIdentifier lets the runtime treat it as
 * equivalent to any other declaration with the same Guid. Workbook and Application add no members;
 * they share the Guids of _Workbook and _Application and inherit their members.
 */
namespace Excel
{
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Collections;

    /// <summary>
    /// Inheriting IEnumerable lets the open workbooks be walked with foreach.
    /// </summary>
    [DefaultMember("_Default"), 
     Guid("000208DB-0000-0000-C000-000000000046"), 
     TypeIdentifier,
     ComImport]
    public interface Workbooks : IEnumerable
    {
        /// <summary>
        /// LCIDConversion(13) tells the marshaler the unmanaged method takes a locale ID after the
        /// 13 declared parameters, filled from the current thread's culture. Only Filename is
        /// required; BookDesignerExcel passes Type.Missing, marshalled as an omitted VARIANT so
        /// Excel uses its default, for eleven optionals and false for AddToMru, keeping the file
        /// off the recent-files list.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), 
         DispId(0x2aa), 
         LCIDConversion(13)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Excel.Workbook Open([In, MarshalAs(UnmanagedType.BStr)] string Filename, [In, Optional, MarshalAs(UnmanagedType.Struct)] object UpdateLinks, [In, Optional, MarshalAs(UnmanagedType.Struct)] object ReadOnly, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Format, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Password, [In, Optional, MarshalAs(UnmanagedType.Struct)] object WriteResPassword, [In, Optional, MarshalAs(UnmanagedType.Struct)] object IgnoreReadOnlyRecommended, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Origin, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Delimiter, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Editable, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Notify, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Converter, [In, Optional, MarshalAs(UnmanagedType.Struct)] object AddToMru);
    }

    [DefaultMember("_Default"), 
     Guid("000208D5-0000-0000-C000-000000000046"), 
     TypeIdentifier,
     ComImport]
    public interface _Application
    {
        [DispId(0x23c)]
        Excel.Workbooks Workbooks {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x23c)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [DispId(0x8b)]
        string Caption {
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x8b)]
            get;
            [param: MarshalAs(UnmanagedType.BStr), In]
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x8b)]
            set;
        }
        /// <summary>
        /// DispId 0 is the COM default member, matching DefaultMember("_Default") on the interface.
        /// </summary>
        [DispId(0)]
        string _Default {
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0)]
            get;
        }
        /// <summary>
        /// BookDesignerExcel sets this to the base document path when one is given.
        /// </summary>
        [DispId(0x40e)]
        string DefaultFilePath {
            [return: MarshalAs(UnmanagedType.BStr)]
            [LCIDConversion(0), DispId(0x40e), MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [param: MarshalAs(UnmanagedType.BStr), In]
            [LCIDConversion(0), MethodImpl(MethodImplOptions.InternalCall), DispId(0x40e)]
            set;
        }
        [DispId(0x4ba)]
        bool UserControl {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4ba)]
            get;
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4ba)]
            set;
        }
        [DispId(0x22e)]
        bool Visible {
            [LCIDConversion(0), DispId(0x22e), MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0x22e), LCIDConversion(0)]
            set;
        }
    }

    [Guid("000208DA-0000-0000-C000-000000000046"), 
     TypeIdentifier,
     ComImport]
    public interface _Workbook
    {
        /// <summary>
        /// LCIDConversion(3) places the locale ID after the three optionals; BookDesignerExcel
        /// passes false for SaveChanges and Type.Missing for the rest.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), 
         DispId(0x115), 
         LCIDConversion(3)]
        void Close([In, Optional, MarshalAs(UnmanagedType.Struct)] object SaveChanges, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Filename, [In, Optional, MarshalAs(UnmanagedType.Struct)] object RouteWorkbook);
        /// <summary>
        /// Read and written by BookDesignerExcel as the document-type marker that decides whether a
        /// workbook may be reopened.
        /// </summary>
        [DispId(0x3b9)]
        string Subject {
            [return: MarshalAs(UnmanagedType.BStr)]
            [LCIDConversion(0), DispId(0x3b9), MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [param: In, MarshalAs(UnmanagedType.BStr)]
            [DispId(0x3b9), LCIDConversion(0), MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
    }

    /// <summary>
    /// The workbook that Workbooks.Open returns; its members are those of _Workbook.
    /// </summary>
    [Guid("000208DA-0000-0000-C000-000000000046"), 
     TypeIdentifier,
     ComImport]
    public interface Workbook : _Workbook
    {
    }

    /// <summary>
    /// The application object created from Excel's CLSID; its members are those of _Application.
    /// </summary>
    [Guid("000208D5-0000-0000-C000-000000000046"), 
     TypeIdentifier,
     ComImport]
    public interface Application : _Application
    {
    }
}
