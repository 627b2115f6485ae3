// Stand-in for the Windows Runtime's Windows.Foundation (its contracts package is not served here):
// only the delegate the toast events use. Compiled into 009 only.
namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
