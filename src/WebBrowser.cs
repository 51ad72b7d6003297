/*
 * Declares the interop types used to host a web browser control. BrowserOptions holds bit values
 * for browser download and display options, and MSG mirrors the Win32 message record that
 * IOleControl.OnMnemonic takes by reference. IOleControl, IOleContainer and IOleClientSite are COM
 * interface declarations identified by their Guid attributes and derived from IUnknown. COM calls
 * go by slot position, so their members must stay in the declared order, and because of
 * PreserveSig each method returns its HRESULT as an int that the caller must check, instead of
 * throwing an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BaKaAlbum
{
    /// <summary>
    /// Each member other than None is a single bit, so options combine with bitwise OR and None,
    /// being 0, sets nothing. The underlying type is uint because OfflineIfNotConnected,
    /// 0x80000000, is above int.MaxValue and would not fit in the default int. There is no Flags
    /// attribute, so a combined value has no single name when printed, but combining and bit tests
    /// still work. Some bits enable a feature, such as Images and Videos, while others turn one
    /// off, such as NoScripts and NoJava, so the meaning of a set bit depends on the member.
    /// </summary>
    public enum BrowserOptions: uint
    {
        /// <summary>
        /// No customisation of the browser.
        /// </summary>
        None = 0,
        /// <summary>
        /// Instructs the browser to always operate in offline mode.
        /// </summary>
        AlwaysOffline = 0x10000000,
        /// <summary>
        /// Enables or disables background sounds.
        /// </summary>
        BackgroundSounds = 0x00000040,
        /// <summary>
        /// Instructs the browser not to run ActiveX controls.
        /// </summary>
        DontRunActiveX = 0x00000200,
        /// <summary>
        /// Instructs the browser to not cache loaded pages.
        /// </summary>
        IgnoreCache = 0x00002000,
        /// <summary>
        /// Instructs IE not to use the system defined proxy.
        /// </summary>
        IgnoreProxy = 0x00004000,
        /// <summary>
        /// Display pictures
        /// </summary>
        Images = 0x00000010,
        /// <summary>
        /// Instructs the browser not to download ActiveX controls.
        /// </summary>
        NoActiveXDownload = 0x00000400,
        /// <summary>
        /// Instructs the browser not to download behaviours.
        /// </summary>
        NoBehaviours = 0x00008000,
        /// <summary>
        /// Instructs the browser not to download or apply character sets.
        /// </summary>
        NoCharSets = 0x00010000,
        /// <summary>
        /// Instructs the browser not to reload the page on exiting of offline mode.
        /// </summary>
        NoClientPull = 0x20000000,
        /// <summary>
        /// Enables or disables Java applets.
        /// </summary>
        NoJava = 0x00000100,
        /// <summary>
        /// Instructs the browser not to download or apply frames.
        /// </summary>
        NoFrameDownload = 0x00080000,
        /// <summary>
        /// Instructs the browser not to download or apply JavaScript and VB Script.
        /// </summary>
        NoScripts = 0x00000080,
        /// <summary>
        /// Instructs the browser to go offline if the internet connect is down.
        /// </summary>
        OfflineIfNotConnected = 0x80000000,
        /// <summary>
        /// Enables or disables internationalised domain names.
        /// </summary>
        UTF8 = 0x00040000,
        /// <summary>
        /// Enables or disables videos.
        /// </summary>
        Videos = 0x00000020,
    }
    /// <summary>
    /// Win32 のメッセージ構造体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MSG
    {
        /// <summary>
        /// Handle of the window the message is for. IntPtr follows the process pointer size, which
        /// keeps the sequential layout matching the native record in both 32-bit and 64-bit
        /// processes.
        /// </summary>
        public IntPtr hwnd;
        /// <summary>
        /// Numeric message identifier, an unsigned 32-bit value as in the native record.
        /// </summary>
        public uint message;
        /// <summary>
        /// First message parameter; pointer-sized, so its width changes between 32-bit and 64-bit
        /// processes and the offsets of the fields after it move with it.
        /// </summary>
        public IntPtr wParam;
        /// <summary>
        /// Second message parameter, also pointer-sized; what it holds depends on the message in
        /// the field above.
        /// </summary>
        public IntPtr lParam;
        /// <summary>
        /// Time the message was posted, an unsigned 32-bit tick value taken as is from the native
        /// record.
        /// </summary>
        public uint time;
        /// <summary>
        /// X coordinate of the cursor when the message was posted; the native point is split into
        /// two int fields, which gives the same sequential layout as a nested point structure.
        /// </summary>
        public int pt_x;
        /// <summary>
        /// Y coordinate paired with pt_x; it must stay directly after pt_x so the layout still
        /// lines up with the native point.
        /// </summary>
        public int pt_y;
    }

    #region IOleControl Interface

    /// <summary>
    /// Provides methods that allow a control to manage mnemonics and events.
    /// </summary>
    /// <remarks>
    /// <para>Provides methods that allow a control to manage mnemonics and events.</para>
    /// <para>For full details, consult the COM documentation.</para>
    /// </remarks>
    [ComImport]
    [Guid("B196B288-BAB4-101A-B69C-00AA00341D07")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleControl
    {
        /// <summary>
        /// Allows the element to retrieve the control's keyboard mnemonics recognized, and flags indicating the behaviour of the keys or the control.
        /// </summary>
        /// <param name="pCI">(out, retval) Returns the control info.</param>
        /// <returns>S_OK if the operation succeeded; otherwise OLE_E_NOTRUNNING.</returns>
        [PreserveSig]
        int GetControlInfo([Out] object pCI);

        /// <summary>
        /// Notifies the control that one of its mnemonics has been accessed.
        /// </summary>
        /// <param name="pMsg">(in) Specifies the keyboard event that triggered the call.</param>
        /// <returns><list type="simple">
        /// <item>S_OK params successful completion</item>
        /// <item>E_INVALIDARG - The key combination was not valid</item></list></returns>
        [PreserveSig]
        int OnMnemonic([In] ref MSG pMsg);

        /// <summary>
        /// Notifies the control of changes in common properties of a container's objects.
        /// </summary>
        /// <param name="dispID">(in) DISPID of property that changed or DISPID_UNKNOWN. The DISPID member in general denotes the dispatch identifier, though in this case this is not assured.</param>
        /// <returns>S_OK otherwise an error code.</returns>
        [PreserveSig]
        int OnAmbientPropertyChange(int dispID);

        /// <summary>
        /// Instructs the control to either freeze its events or to unfreeze the events.
        /// </summary>
        /// <param name="bFreeze">(in) True freezes events, false unfreeze events.</param>
        /// <returns>S_OK otherwise an error code.</returns>
        [PreserveSig]
        int FreezeEvents(int bFreeze);
    }

    #endregion

    #region IOleContainer Interface

    /// <summary>
    /// Enumerates objects in a document or container.
    /// </summary>
    /// <remarks>
    /// <para>SHDOCVW implements this to ensure that it can control popup(ie window.open()) behaviour.</para>
    /// <para>For full details, consult the COM documentation.</para>
    /// </remarks>
    [Guid("0000011B-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface IOleContainer
    {
        /// <summary>
        /// Parses a moniker's display name into a structure that consists of a sequence of moniker.
        /// </summary>
        /// <param name="pbc">(In) Pointer to the IBindCtx interface on the bind context object to be used in this binding operation.</param>
        /// <param name="pszDisplayName">(In) Pointer to a string containing the display name to be parsed.</param>
        /// <param name="pchEaten">(Out) Pointer to a ULONG in which this method returns the number of characters of displayname that was consumed.</param>
        /// <param name="ppmkOut">(Out) Address of IMoniker* pointer variable that receives the struct of monikers that is composed of the right-associative sequence of monikers.</param>
        /// <returns>S_OK otherwise an error code.</returns>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int ParseDisplayName([In, MarshalAs(UnmanagedType.Interface)] object pbc, [In, MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName, [Out, MarshalAs(UnmanagedType.LPArray)] int[] pchEaten, [Out, MarshalAs(UnmanagedType.LPArray)] object[] ppmkOut);

        /// <summary>
        /// The IOleContainer pointer identified by ppenum returns either all objects in the container,
        /// or only those objects that were running, depending on the value specified in grfFlags.
        /// </summary>
        /// <param name="grfFlags">(In) Flags specifying whether to enumerate running objects only or all objects. </param>
        /// <param name="ppenum">(Out) Pointer to an IEnumUnknown pointer, which will enumerate the unknown values for each object requested. Note that the enumerator is by convention assumed to start from the first element, so there is no need to support an IEnumUnknown::Reset equivalent, but it is not required that this be implemented. The enumerator will be released when enumeration is complete, or all clients are finished with it.</param>
        /// <returns>S_OK or OLE_S_USEREG otherwise an error code.</returns>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int EnumObjects([In, MarshalAs(UnmanagedType.U4)] uint grfFlags, [Out, MarshalAs(UnmanagedType.LPArray)] object[] ppenum);

        /// <summary>
        /// Requests imminent release of a container.
        /// </summary>
        /// <param name="fLock">(In) Boolean value specifying whether to increment or decrement the lock-count. If TRUE, the count is incremented, and the object cannot be released; if FALSE, the count is decremented.</param>
        /// <returns>S_OK or E_UNEXPECTED. When the lock count is zero the object can be released. Some implementations may return an error during shutdown.</returns>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.I4)]
        int LockContainer([In, MarshalAs(UnmanagedType.Bool)] bool fLock);
    }

    #endregion

    #region IOleClientSite Interface

    /// <summary>
    /// Enables an embedded object to get information about its client site.
    /// </summary>
    /// <remarks>
    /// <para>SHDOCVW implements this as a OLEInPlaceSite which is necessary for intercepting popup (Window.Open()) events.</para>
    /// <para>For full details, consult the COM documentation.</para>
    /// </remarks>
    [Guid("00000118-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface IOleClientSite
    {
        #region Call From Embedded Object Methods

        /// <summary>
        /// Causes the client site to cause the embedded object to save itself.
        /// </summary>
        /// <returns>S_OK or an error code.</returns>
        [PreserveSig]
        int SaveObject();

        /// <summary>
        /// Retrieves a moniker that identifies the client site.
        /// </summary>
        /// <param name="dwAssign">(In) Specifies whether to force the creation of a moniker if one does not exist.</param>
        /// <param name="dwWhichMoniker">(In) Specifies the style of moniker being requested.</param>
        /// <param name="moniker">(Out) Pointer to a variable that receives the pointer to the IMoniker interface on the moniker object that identifies the client site.</param>
        /// <returns>S_OK or an error code.</returns>
        [PreserveSig]
        int GetMoniker([In, MarshalAs(UnmanagedType.U4)] int dwAssign, [In, MarshalAs(UnmanagedType.U4)] int dwWhichMoniker, [Out, MarshalAs(UnmanagedType.Interface)] out object moniker);

        /// <summary>
        /// Gets a pointer to the client site's container.
        /// </summary>
        /// <param name="container">(Out) Pointer to a variable that receives the interface pointer requested in ppContainer. The variable receives NULL for any unsupported interfaces.</param>
        /// <returns>S_OK or an error code.</returns>
        [PreserveSig]
        int GetContainer(out object container);

        /// <summary>
        /// Instructs the container to scroll the document the minimum amount necessary to bring the entire object into view and instructs its window to show itself.
        /// </summary>
        /// <returns>S_OK or an error code.</returns>
        [PreserveSig]
        int ShowObject();

        /// <summary>
        /// Notifies the client site when an embedded object's window is about to be made visible or invisible.
        /// </summary>
        /// <param name="fShow">(In) Specifies how the object is to be made visible; TRUE means show.</param>
        /// <returns>S_OK or an error code.</returns>
        [PreserveSig]
        int OnShowWindow(int fShow);

        /// <summary>
        /// Notifies the client site that the embedded object would like to be resized.
        /// </summary>
        /// <returns>S_OK or an error code.</returns>
        [PreserveSig]
        int RequestNewObjectLayout();

        #endregion
    }
    #endregion
}
