/*
 * Declares the event handler signatures for a session's logon, logoff, fetch, create, save, paging
 * and exception-preview events; each pairs the sender with EventArgs or one of the argument
 * classes declared alongside.
 */
using System;

namespace OblaVo.CSLAUtils.Session
{
    public delegate void LoggedOffEventHandler(object sender, EventArgs e);
    public delegate void LoggedOnEventHandler(object sender, EventArgs e);
    public delegate void ListFetchedEventHandler(object sender, ListFetchedEventArgs e);
    public delegate void ObjectCreatedEventHandler(object sender, ObjectCreatedEventArgs e);
    public delegate void ObjectSavedEventHandler(object sender, ObjectSavedEventArgs e);
    public delegate void ListPagedEventHandler(object sender, ListPagedEventArgs e);
    public delegate void ObjectFetchedEventHandler(object sender, ObjectFetchedEventArgs e);
    public delegate void PreviewExceptionHandler(object sender, PreviewExceptionEventArgs e);

}
