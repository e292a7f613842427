/*
 * Contract for objects the player can click on the map; chestObject implements it by selecting
 * itself on click, tweening its scale, never moving and always accepting clicks.
 */
using UnityEngine;

/// <summary>
/// Всякие ассортименты с кликаблем
/// </summary>
//Итнтерфейс для кликабельных объектов
public interface iClickable
{
    /// <summary>
    /// Метод который вызывается при клике на объект
    /// </summary>
    void OnClick();
    void ShowMenu();
    /// <summary>
    /// можно ли взять объект по луче
    /// </summary>
    /// <param name="pPoint"> координата объекта</param>
    /// <param name="pState">состояние, в котором пиьичий объект находится</param>
    /// <returns> подходит ли</returns>
    EntityBase getElementAtPoint(Vector3 pPoint, PlaintState pState);
    void AnimateClick();
    bool canMove();
    bool canClick();
}
