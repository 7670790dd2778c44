/*
 * Button hook that sends the GameController singleton back to the menu.
 */
using UnityEngine;

public class ReturnButton : MonoBehaviour
{
    public void OnClick()
    {
        GameController.Instance.Return();
    }
}
