/*
 * Callback signature with no arguments and no return value, for plain notifications.
 */
namespace Mimenia.SDK.Collections.Shops
{
	public delegate void PlayerItemsHandler();
}
