/// <summary>
/// Callback signature that takes one name string and returns nothing.
/// </summary>
public delegate void ItemDeletedHandler(string pName);
