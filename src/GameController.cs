/*
 * Singleton that switches between the main menu and one active puzzle. StartPuzzle instantiates a
 * prefab from Puzzles by 1-based index under PuzzleContainer and destroys any previous puzzle. It
 * then hooks the new puzzle's OnDone to Complete and sets Status, which drives the Animator's
 * "Puzzle" trigger. Return hides the puzzle and goes back to MainMenu. Screen names and a custom
 * start event are reported to Firebase and Unity Analytics along the way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Analytics;
using RenriRio;
using UnityEngine;
using UnityEngine.Events;

public class GameController : Singleton<GameController>
{
    public enum StatusOption
    {
        Puzzle,
        MainMenu
    }

    private Animator _animator;
    private StatusOption _status = StatusOption.MainMenu;

    [HideInInspector] public PuzzleController Puzzle;

    public List<GameObject> Puzzles;
    public GameObject PuzzleContainer;

    public StatusOption Status
    {
        get { return _status; }
        set
        {
            // Assigning the current status again does nothing, so the trigger is not set or reset
            // twice.
            if (_status == value)
            {
                return;
            }

            switch (value)
            {
                case StatusOption.Puzzle:
                {
                    _animator.SetTrigger("Puzzle");
                    break;
                }
                case StatusOption.MainMenu:
                {
                    _animator.ResetTrigger("Puzzle");
                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException("value", value, null);
            }

            _status = value;
        }
    }

    public UnityEvent OnPuzzleStart;
    public UnityEvent OnPuzzleReturn;
    public UnityEvent OnPuzzleComplete;

    void Awake()
    {
        FirebaseAnalytics.SetCurrentScreen("Main","default");
        Input.multiTouchEnabled = false;
        _animator = GetComponent<Animator>();
    }

    private IEnumerator Log(int i)
    {
        yield return new WaitForSeconds(1);
        // Runs one second after the start. With i = 2 and a prefab named Cat, the screen name
        // becomes "Cat2_".
        FirebaseAnalytics.SetCurrentScreen(Puzzles[i - 1].name+i+"_","default");
    }

    public void StartPuzzle(int i)
    {
        // Ignored unless the menu is showing, so a second call cannot stack puzzles.
        if (Status != StatusOption.MainMenu)
        {
            return;
        }

        StartCoroutine(Log(i));
        
        UnityEngine.Analytics.Analytics.CustomEvent("StartPuzzle", new Dictionary<string, object>{{"id", i}});
        
        
        if (Puzzle)
        {
            DestroyImmediate(Puzzle.gameObject);
            Puzzle = null;
        }

        // The index is 1-based: i = 1 picks Puzzles[0].
        GameObject puzzle = Instantiate(Puzzles[i - 1]);
        puzzle.transform.parent = PuzzleContainer.transform;
        puzzle.name = "Puzzle";
        puzzle.SetActive(true);

        Puzzle = puzzle.GetComponent<PuzzleController>();
        Puzzle.OnDone.AddListener(Complete);
        Puzzle.Show();
        Status = StatusOption.Puzzle;

        OnPuzzleStart.Invoke();
    }

    public void Return()
    {
        FirebaseAnalytics.SetCurrentScreen("Main","default");
        Puzzle.Hide();
        Status = StatusOption.MainMenu;

        OnPuzzleReturn.Invoke();
    }

    public void Complete()
    {
        OnPuzzleComplete.Invoke();
    }
}
