namespace PRIVARA.EventManager
{
    /// <summary>
    /// All three list delegates have the (sender, data) shape that FireEventCl.Fire(d, sender,
    /// data) invokes.
    /// </summary>
    public delegate void ListEventHandler<t>(object sender, t data);

    /// <summary>
    /// A separate type despite the identical signature, so Delegate.Combine will not mix it with
    /// ListEventHandler in one event slot.
    /// </summary>
    public delegate void ListIndexValueSet<t>(object sender, t data);

    /// <summary>
    /// Also separate from the two above; all handlers stored under one event name must share a
    /// single delegate type.
    /// </summary>
    public delegate void DataBaseListUpdated<t>(object sender, t data);

    /// <summary>
    /// Delegate type for marshalling events in the system.  Use this type instead of .NETs built
    /// in types, since those types are single threaded and when marshalling events in a multi-
    /// thread environment, they need to be expressedly called on a thread.  So this delegate can
    /// implement the code specifically for the context that they are specified in the producer
    /// and consumer.
    /// This delegate type takes a typed <see cref="PhdEventArgs&lt;t&gt;"/>.
    /// </summary>
    /// <typeparam name="t"></typeparam>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public delegate void MulticastDelegate<t>(object sender, PhdEventArgs<t> args);

    /// <summary>
    /// Typed delegate type for event handlers that point to a EventHandler call back
    /// function.  This is traditionally used by the .NET Event model.  This code ensures
    /// a typed event handler.
    /// </summary>
    /// <typeparam name="t"></typeparam>
    /// <param name="sender"></param>
    /// <param name="data"></param>
    public delegate void PhdEventHandler<t>(object sender, PhdEventArgs<t> data);

}
