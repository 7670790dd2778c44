/*
 * Holds one puzzle's parts and board places. Show fills the bar with Parts, and OnPlace counts
 * placements until they equal Parts.Count, then raises OnDone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

public class PuzzleController : MonoBehaviour
{
    public List<Sprite> Parts;
    public List<SpriteRenderer> Places;

    public UnityEvent OnHide, OnShow, OnDone;

    public PuzzleBar Bar;


    private int _placed;

    public void Show()
    {
        OnShow.Invoke();
        Bar.Init(Parts);
    }

    public void Hide()
    {
        OnHide.Invoke();
    }

    public void OnPlace()
    {
        _placed++;

        if (_placed == Parts.Count)
        {
            OnDone.Invoke();
        }
    }
}
