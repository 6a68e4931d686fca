namespace System.Collections.Specialized
{
    /// <summary>Represents the method that will handle the <see cref="E:System.Collections.ObjectModel.ObservableCollection`1.CollectionChanged" /> event.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data.</param>
    public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
}
