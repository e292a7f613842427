/*
 * Forwards purchases, events, player level and friend count to both Tapjoy and Unity Analytics,
 * adding the player's current level to each tracked event.
 */
namespace Mimenia.SDK.Plugins
{
	using UnityEngine;
	using Mimenia.SDK.Tools;
    using TapjoyUnity;
    using UnityEngine.Analytics;
    using System.Collections.Generic;
	using Mimenia.SDK.Networking;

    public static class Statistics
	{   
        public static void TrackPurchase(virtualGood pGood)
		{
			float _price = 0.0f;
			// A price that does not parse is sent to Tapjoy as 0 in USD, while Analytics gets the
			// original string.
			float.TryParse( pGood.price, out _price);
            Tapjoy.TrackPurchase(pGood.tag, "USD", _price, null);
            Analytics.CustomEvent("purchase", new Dictionary<string, object> { 
				{ "item" , pGood.item }, 
				{ "price" , pGood.price }, 
				{ "bundle" , pGood.tag }
			} );
        }

        public static void TrackEvent(string pCategory, string pEvent, string pEntity, int pAmount)
        {
            // An empty entity can be packed into the event as event:entity; "harvest: wheat"
            // becomes event harvest and entity wheat, and text after a second colon is dropped.
            if(string.IsNullOrEmpty(pEntity) && pEvent.Contains(":"))
            {
                string[] _event = pEvent.Split(':');
                pEvent = _event[0].Trim();
                pEntity = _event[1].Trim();
            }

            Tapjoy.TrackEvent(pCategory, pEvent, pEntity, string.Empty,
                           "Level", Player.instance.level,
                           "Amount", pAmount,
                           null, 0L);

			Analytics.CustomEvent(pEvent, 
				new Dictionary<string, object> { 
					{ "category" , pCategory }, 
					{ "level" , Player.instance.level }, 
					{ "count" , pAmount }, 
					{ "entity" , pEntity }
				}
			);
		}

        public static void SetUserLevel(int pLevel)
        {
			Analytics.CustomEvent("level", new Dictionary<string, object>
             {
                { "value" , pLevel}
             });

            Tapjoy.SetUserLevel(pLevel);
        }

        public static void SetUserFriendCount(int pCount)
        {
            Tapjoy.SetUserFriendCount(pCount);
			Analytics.CustomEvent("friends", new Dictionary<string, object>
             {
                { "value" , pCount}
			});
        }
	}
}
