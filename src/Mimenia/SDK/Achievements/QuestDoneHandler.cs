/*
 * Callback signature that is passed the GameObject tied to a finished quest.
 */
namespace Mimenia.SDK.Achievements
{
	using UnityEngine;

	public delegate void QuestDoneHandler(GameObject pObject);
}
