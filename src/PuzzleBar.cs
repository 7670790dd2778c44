/*
 * Runs the strip of draggable puzzle pieces and their drop onto the board. Init shuffles the
 * sprites, builds one holder with a child Image per piece inside _container, wires drag events and
 * lays the holders out left to right through CalcPositions. Starting a drag hides the piece's
 * holder so the others close the gap, moves the piece to the canvas and makes it follow the
 * pointer. On release the piece is matched against the active puzzle's hidden SpriteRenderer
 * places that show the same sprite. It then either snaps there with a particle burst or flies back
 * to its holder.
 */
using System.Collections.Generic;
using DG.Tweening;
using RenriRio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class PuzzleBar : MonoBehaviour
{
    public UnityEvent OnDragBeginEvent;
    public UnityEvent OnDropRightPlaceEvent;
    
    public RectTransform _container;
    /// <summary>
    /// Gap in UI units that CalcPositions adds after every active holder.
    /// </summary>
    public float offset;
    private GameObject _dragedObject;
    /// <summary>
    /// Copy of the holder the current piece was dragged from. Null means no drag is in progress or
    /// the drag did not start from a known holder.
    /// </summary>
    private Place? _returnPlace;
    public ParticleSystem PlacePartParticleSystem;
    /// <summary>
    /// One entry per piece in shuffled strip order. Entries are only ever added and deactivated,
    /// never removed.
    /// </summary>
    private List<Place> _places = new List<Place>();

    public void CalcPositions()
    {

        // Walks the active holders and centres each one on a running x. For widths 100 and 60 with
        // offset 10, the targets are 50 and 140 (50 + 50 + 10 + 30).
        float curentPos = 0.0f;

        for (int i = 0; i < _places.Count; i++)
        {
            Place currentPlace = _places[i];

            // Inactive holders, such as the one being dragged or one whose piece was placed, take
            // no space, which is what closes the gap.
            if (!currentPlace.Active)
            {
                continue;
            }
            
            float width = currentPlace.Transform.rect.width;
            curentPos += width * 0.5f;
            currentPlace.TargetPosition = new Vector2(curentPos, 0);
            
            curentPos += width * 0.5f;
            curentPos += offset;
            
            // Place is a struct, so the updated copy must be written back or the target is lost.
            _places[i] = currentPlace;
        }
    }

    public void Init(List<Sprite> Parts)
    {
        Helpers.Shuffle(Parts);
        int i = 0;

        float height = _container.rect.height;
       
        foreach (Sprite it in Parts)
        {
            GameObject holder = new GameObject("Place" + i);
            holder.transform.parent = _container.transform;
            RectTransform holderRect = holder.AddComponent<RectTransform>();
            
            // Width is the aspect ratio pulled three quarters of the way toward square. A 200x100
            // sprite gives ratio 2 and Lerp(1, 2, 0.25) = 1.25, so in a 100-tall container the
            // holder is 125 wide.
            float width = it.rect.width / it.rect.height;
            width = Mathf.Lerp(1, width, 0.25f);
            
            Rect holderSize = new Rect(Vector2.zero,  new Vector2(height * width, height));
            holderRect.localScale = Vector3.one;
            // Anchors span the container's left edge from bottom to top, so the holder fills the
            // full height and anchoredPosition.x is measured from that left edge.
            holderRect.offsetMin = new Vector2(-holderSize.width * 0.5f, 0);
            holderRect.offsetMax = new Vector2(holderSize.width * 0.5f, 0);
            holderRect.anchorMin = Vector2.zero;
            holderRect.anchorMax = Vector2.up;
            
            GameObject part = new GameObject("Part" + i);
            part.transform.parent = holderRect;
            RectTransform rect = part.AddComponent<RectTransform>();
            rect.localPosition = Vector3.zero;
            // The piece fills its holder. preserveAspect keeps the sprite from stretching to the
            // squarer holder shape.
            rect.offsetMin = -holderRect.rect.size * 0.5f;
            rect.offsetMax = holderRect.rect.size * 0.5f;
            rect.localScale = Vector3.one;
            Image img = part.AddComponent<Image>();
            img.sprite = it;
            img.preserveAspect = true;

            // Handlers sit on the piece rather than the holder, so pointerDrag in each callback is
            // the piece and its parent identifies the holder.
            EventTrigger trigger = part.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.BeginDrag;
            entry.callback.AddListener(data => { OnBeginDrag((PointerEventData) data); });
            trigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.Drag;
            entry.callback.AddListener(data => { OnDrag((PointerEventData) data); });
            trigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.EndDrag;
            entry.callback.AddListener(data => { OnEndDrag((PointerEventData) data); });
            trigger.triggers.Add(entry);

            _places.Add(new Place()
                {
                    Sprite = it,
                    TargetPosition = Vector2.zero,
                    Transform = holderRect
                });

            i++;
        }

        // The first layout is applied directly, without tweening.
        CalcPositions();

        foreach (var place in _places)
        {
            place.Transform.anchoredPosition = place.TargetPosition;
        }
    }

    struct Place
    {
        public RectTransform Transform;
        public Vector2 TargetPosition;
        public Sprite Sprite;
        /// <summary>
        /// Transform is a reference, so setting Active on a copy of the struct still shows or hides
        /// the real holder.
        /// </summary>
        public bool Active { get { return Transform.gameObject.activeSelf; } set{Transform.gameObject.SetActive(value);}}
    }

    private void DoAnimation()
    {
        for (int i = 0; i < _places.Count; i++)
        {
            Place p = _places[i];
            if (p.Transform.anchoredPosition != p.TargetPosition)
            {
                // Only holders whose position changed are tweened, over 0.5 s.
                p.Transform.DOAnchorPos(p.TargetPosition, 0.5f);
            }
        }
    }

    private void OnBeginDrag(PointerEventData data)
    {
        // The holder is found through the piece's current parent, so the piece must still sit
        // inside its holder when the drag begins.
        var parent = data.pointerDrag.transform.parent;
        _dragedObject = data.pointerDrag;

        _returnPlace = null;
        for (int i = 0; i < _places.Count; i++)
        {
            Place p = _places[i];
            if (p.Transform == parent)
            {
                // p is a copy, but Active writes through to the holder GameObject, which
                // CalcPositions then skips.
                p.Active = false;
                _returnPlace = p;
                break;
            }
        }

        if (!_returnPlace.HasValue)
        {
            Debug.LogError("Big mistake");
            return;
        }
        
        OnDragBeginEvent.Invoke();

        CalcPositions();
        DoAnimation();

        Canvas canvas = gameObject.GetComponentInParent<Canvas>();

        // Reparenting to the canvas takes the piece out of the hidden holder. Over 0.2 s it then
        // resizes to 90% of its sprite's pixel size.
        _dragedObject.transform.SetParent(canvas.transform);
        Sprite overrideSprite = _dragedObject.GetComponent<Image>().overrideSprite;
        (_dragedObject.transform as RectTransform).DOSizeDelta(overrideSprite.rect.size * 0.9f, 0.2f);
    }

    private void OnEndDrag(PointerEventData data)
    {
        // Does nothing if OnBeginDrag found no holder.
        if (!_returnPlace.HasValue)
        {
            return;
        }

        Sprite sprite = _dragedObject.GetComponent<Image>().sprite;

        // The pointer is converted to world space with the main camera so it can be compared with
        // the board's SpriteRenderers.
        Vector2 handlePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        
        float closeDist = float.MaxValue;
        SpriteRenderer closeRenderer = null;
        foreach (var it in GameController.Instance.Puzzle.Places)
        {
            // Candidates are board places that show this same sprite and are still hidden, meaning
            // not yet filled. The nearest candidate wins.
            if (it.sprite != sprite)
            {
                continue;
            }

            if (it.gameObject.activeSelf)
            {
                continue;
            }

            float dist = ((Vector2) it.transform.position - handlePosition).magnitude;

            if (dist < closeDist)
            {
                closeDist = dist;
                closeRenderer = it;
            }
        }

        float maxDist = 0;
        if (closeRenderer)
        {
            // The drop radius is 60% of the renderer's bounds diagonal. Bounds of 3 by 4 world
            // units give a diagonal of 5 and a radius of 3.
            maxDist = closeRenderer.bounds.size.magnitude * 0.6f;
        }

        if (closeRenderer && closeDist < maxDist)
        {
            RectTransform rect = (RectTransform) _dragedObject.transform;

            // The renderer's resting position and scale are saved first, because it is moved to
            // the pointer and then tweened back to them.
            Vector3 targetPosition = closeRenderer.transform.position;
            Vector3 targetScale = closeRenderer.transform.localScale;

            Sprite overrideSprite = rect.GetComponent<Image>().overrideSprite;
            Vector3 scale = rect.sizeDelta.Div(overrideSprite.rect.size);

            // The board piece appears at the pointer with a scale taken from the dragged piece. It
            // then moves to its place in 0.3 s and scales in 0.2 s.
            closeRenderer.transform.position = handlePosition.ToVector3(closeRenderer.transform.position.z);
            closeRenderer.transform.localScale = scale;
            closeRenderer.gameObject.SetActive(true);

            closeRenderer.transform.DOMove(targetPosition, 0.3f);
            closeRenderer.transform.DOScale(targetScale, 0.2f)
                .OnComplete(() =>
                {
                    // The particles spawn at the target offset by Vector3.back and are destroyed
                    // when an otherwise empty sequence completes after a 2 s delay.
                    ParticleSystem psObj = Instantiate(PlacePartParticleSystem, targetPosition + Vector3.back, Quaternion.identity);
                    psObj.Play();
                    Sequence seq = DOTween.Sequence();
                    seq.SetDelay(2);
                    seq.OnComplete(() =>
                    {
                        DestroyImmediate(psObj.gameObject);
                    });
                });
            
            OnDropRightPlaceEvent.Invoke();

            // Counts the placement on the current puzzle, which raises its OnDone after the last
            // part.
            GameController.Instance.Puzzle.OnPlace();

            // Clearing _returnPlace before destroying the piece marks the drag as finished.
            _returnPlace = null;
            DestroyImmediate(_dragedObject);
        }
        else
        {
            var dragedTransform = (RectTransform) _dragedObject.transform;
            var returnPlace = _returnPlace.Value;
            // Failed drop: the holder reappears and the strip is laid out again, while the piece
            // flies back, shakes and rejoins the holder.
            returnPlace.Active = true;

            EventTrigger eventTrigger = _dragedObject.GetComponent<EventTrigger>();
            // The trigger stays off while the piece tweens back, so it cannot be grabbed
            // mid-flight. The completion callback turns it on again after reparenting.
            eventTrigger.enabled = false;

            dragedTransform.DOSizeDelta(returnPlace.Transform.rect.size, 0.2f);

            Sequence returnSequence = DOTween.Sequence();
            returnSequence.Append(dragedTransform.DOMove(returnPlace.Transform.position,0.2f).SetEase(Ease.Linear));
            // diff is measured before the move runs, so the punch follows the direction of travel:
            // 15% of it, 14 vibrations, elasticity 1.
            Vector3 diff = (returnPlace.Transform.position - dragedTransform.position);
            returnSequence.Append(dragedTransform.DOPunchPosition(diff * 0.15f, 0.3f, 14, 1));
           
            
            returnSequence.OnComplete(() =>
            {
                dragedTransform.SetParent(returnPlace.Transform);
                dragedTransform.anchoredPosition = Vector2.zero;

                eventTrigger.enabled = true;
            });
            
            CalcPositions();
            DoAnimation();
        }
    }

    private void OnDrag(PointerEventData data)
    {
        // The piece follows the pointer in screen coordinates on each drag event.
        data.pointerDrag.transform.position = Input.mousePosition;
    }
}
