/*
 * Fills a daily-bonus cell with its reward icon, count and day label, and marks the cell as
 * current, reached or upcoming.
 */
using UnityEngine;
using UnityEngine.UI;

public class DayItemPrefab : UIItemIC {
    [SerializeField] private Image currentDayImage;
    [SerializeField] private Image currentBG;
    [SerializeField] private Image nextBG;
    [SerializeField] private Text dayText;

	public void Init(ItemPrice bonus, int day) {
        // With BonusDayNo 2, day 3 gets the current marker, days up to 3 show currentBG and later
        // days show nextBG.
        var bonusDayNo = Player.BonusDayNo + 1;

        text.text = bonus.count.ToString();
        image.sprite = Sprites.GetSpriteByName(bonus.typeName);
        dayText.text = Language.GetValue("stday", day.ToString());

        currentDayImage.enabled = day == bonusDayNo;

        currentBG.enabled = day <= bonusDayNo;
        nextBG.enabled = day > bonusDayNo;
    }
}
