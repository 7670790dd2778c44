/*
 * Uses the same send, poll and dispose coroutine as the JSON loader, but decodes the body with
 * DownloadHandlerTexture and wraps the whole image in a Sprite pivoted at its centre. The request
 * is expected to carry a texture download handler, since GetContent reads from one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class DownloadableSprite : GenericDownloadable<DownloadableSprite>
{
    public Sprite _sprite;

    private readonly UnityWebRequest _request;

    public DownloadableSprite(UnityWebRequest request)
    {
        _request = request;
    }

    public Sprite Sprite
    {
        get { return _sprite; }
    }

    public override IEnumerator LoadAsync()
    {
        _request.SendWebRequest();

        State = DownloadableState.INIT;

        while (!_request.isDone && _request.responseCode != 404)
        {
            State = DownloadableState.LOADING;
            yield return null;
        }

        if (!string.IsNullOrEmpty(_request.error) && _request.responseCode != 404)
        {
            Debug.Log(_request.error);
            State = DownloadableState.FAILED;
            _request.Dispose();
            yield break;
        }

        if (_request.responseCode == 404)
        {
            Debug.LogError("AssetBundle not found by this URL");
            State = DownloadableState.FAILED;
            _request.Dispose();
            yield break;
        }
        
        Texture2D tex2d = DownloadHandlerTexture.GetContent(_request);
        // The rect covers the full texture, so a 256x128 download gives a 256x128 sprite with
        // pivot (0.5, 0.5).
        Rect rect = new Rect(0, 0, tex2d.width, tex2d.height);
                    
        _sprite = Sprite.Create(tex2d, rect, new Vector2(0.5f,0.5f));
                    
        State = DownloadableState.SUCCESS;

        _request.Dispose();
    }
}
