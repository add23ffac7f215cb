/*
 * Forwards Throw and Drop calls to the linked MainMenuWindow's Throw and DropItem.
 */
using UnityEngine;

public class MainMenuWindowMan : MonoBehaviour
{
    public MainMenuWindow window;
    public void Throw()
    {
        window.Throw();
    }

    public void Drop()
    {
        window.DropItem();
    }
}
