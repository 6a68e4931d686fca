// Stand-in for SpriteStudio's SsSprite player component: plays an SsAnimation by advancing its frame
// over time (the animation's FPS times Speed, in PlayDirection, from StartFrame to EndFrame), counts
// plays against PlayCount (0 = loop for ever) and raises AnimationFinished when the count is reached; played with no
// animation (art missing here), it plays a blank one, whose plays end at once.
// Nothing is drawn; parts are made from the animation's PartList. It carries the MeshRenderer it would draw with and,
// on its MeshFilter, its mesh (blank).
using System;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class SsSprite : MonoBehaviour
{
    public delegate void AnimationCallback(SsSprite sprite);

    /// <summary>Called once the play count is reached (not while looping).</summary>
    public AnimationCallback AnimationFinished;

    /// <summary>Plays when Start runs or an animation is set; off leaves the sprite paused.</summary>
    public bool PlayAtStart = true;

    public int PlayCount;
    public float Speed = 1f;
    public bool hFlip;
    public bool vFlip;
    public Color mulColor = Color.white;
    public Vector3 Rotation;
    public bool DrawBoundingBox;
    public bool DrawBoundingParts;
    public bool RequireRecalculate;

    /// <summary>The mesh the player would draw, on the sprite's MeshFilter; nothing is drawn here, so it stays blank.</summary>
    public Mesh _mesh;

    public float _animeFrame;
    public int _startAnimeFrame;
    public int _endAnimeFrame;

    [SerializeField] SsAnimation _animation;
    [SerializeField] SsAnimePlayDirection _playDirection = SsAnimePlayDirection.Forward;
    SsPart[] _parts = new SsPart[0];
    bool _isPlaying;
    bool _isFinished;
    bool _returning;
    int _playedCount;

    public SsAnimation Animation
    {
        get { return _animation; }
        set
        {
            _animation = value;
            MakeParts();
            if (value == null)
            {
                _isPlaying = false;
                return;
            }
            _startAnimeFrame = 0;
            _endAnimeFrame = value.EndFrame;
            ResetAnimationStatus();
            _isPlaying = PlayAtStart;
        }
    }

    public float AnimFrame
    {
        get { return _animeFrame; }
        set { _animeFrame = value; }
    }

    public int StartFrame
    {
        get { return _startAnimeFrame; }
        set { _startAnimeFrame = value; }
    }

    public int EndFrame
    {
        get { return _endAnimeFrame; }
        set { _endAnimeFrame = value; }
    }

    /// <summary>Changes the direction only; the frame stays where it is.</summary>
    public SsAnimePlayDirection PlayDirection
    {
        get { return _playDirection; }
        set { _playDirection = value; _returning = false; }
    }

    /// <summary>Sets the direction and, unless keepFrame, rewinds to the direction's first frame.</summary>
    public void SetPlayDirection(SsAnimePlayDirection dir = SsAnimePlayDirection.Forward, bool keepFrame = false)
    {
        PlayDirection = dir;
        if (!keepFrame)
            ResetAnimationStatus();
    }

    /// <summary>Swaps the animation but keeps the frame and the playing state.</summary>
    public void ReplaceAnimation(SsAnimation anim)
    {
        float frame = _animeFrame;
        bool playing = _isPlaying;
        Animation = anim;
        if (anim == null)
            return;
        _animeFrame = Mathf.Clamp(frame, _startAnimeFrame, Math.Max(_startAnimeFrame, _endAnimeFrame));
        _isPlaying = playing;
    }

    public SsPart[] GetParts()
    {
        return _parts;
    }

    public SsPart GetPart(string name)
    {
        foreach (var part in _parts)
            if (part._res != null && part._res.Name == name)
                return part;
        return null;
    }

    /// <summary>Rewinds to the direction's first frame and clears the play count and finished state.</summary>
    public void ResetAnimationStatus()
    {
        bool backwards = _playDirection == SsAnimePlayDirection.Reverse || _playDirection == SsAnimePlayDirection.ReverseRoundTrip;
        _animeFrame = backwards ? Math.Max(_startAnimeFrame, _endAnimeFrame) : _startAnimeFrame;
        _playedCount = 0;
        _isFinished = false;
        _returning = false;
    }

    /// <summary>Resumes; after a finished play it starts counting plays again from the current frame.</summary>
    public void Play()
    {
        if (_isFinished)
        {
            _isFinished = false;
            _playedCount = 0;
            _returning = false;
        }
        _isPlaying = true;
    }

    public void Pause()
    {
        _isPlaying = false;
    }

    public bool IsPlaying()
    {
        return _isPlaying;
    }

    public bool IsAnimationFinished()
    {
        return _isFinished;
    }

    /// <summary>Runs this frame's step now, as Update does.</summary>
    public void UpdateAlways()
    {
        Step(Time.deltaTime);
    }

    /// <summary>A sprite copied with its animation set (a prefab) makes its parts here.</summary>
    void Awake()
    {
        MakeParts();
        var filter = GetComponent<MeshFilter>();
        if (filter.sharedMesh == null)
            filter.sharedMesh = _mesh = new Mesh();
    }

    void MakeParts()
    {
        var list = _animation != null ? _animation.PartList : null;
        _parts = new SsPart[list != null ? list.Length : 0];
        for (int i = 0; i < _parts.Length; i++)
            _parts[i] = new SsPart(this, list[i]);
    }

    void Start()
    {
        if (PlayAtStart && _animation != null)
            Play();
    }

    void Update()
    {
        Step(Time.deltaTime);
    }

    void Step(float deltaTime)
    {
        if (!_isPlaying)
            return;
        // Played without an animation (its art missing here), the sprite plays a blank one: each play ends at once.
        if (_animation == null)
        {
            if (EndOfPlay() && AnimationFinished != null)
                AnimationFinished(this);
            return;
        }
        float step = deltaTime * _animation.FPS * Speed;
        int start = _startAnimeFrame;
        int end = Math.Max(_startAnimeFrame, _endAnimeFrame);
        int span = end - start + 1;

        // Each frame of a one-way play shows for 1/FPS: forward ends once frame end has shown,
        // reverse once frame start has. A round trip turns at the far end and ends back at its
        // first frame.
        bool finished = false;
        switch (_playDirection)
        {
            case SsAnimePlayDirection.Forward:
                _animeFrame += step;
                if (_animeFrame >= end + 1)
                {
                    finished = EndOfPlay();
                    _animeFrame = finished ? end : start + (_animeFrame - end - 1) % span;
                }
                break;
            case SsAnimePlayDirection.Reverse:
                _animeFrame -= step;
                if (_animeFrame <= start - 1)
                {
                    finished = EndOfPlay();
                    _animeFrame = finished ? start : end - (start - 1 - _animeFrame) % span;
                }
                break;
            default:
                bool up = (_playDirection == SsAnimePlayDirection.RoundTrip) != _returning;
                _animeFrame += up ? step : -step;
                if ((up && _animeFrame >= end) || (!up && _animeFrame <= start))
                {
                    if (!_returning)
                    {
                        _returning = true;
                        _animeFrame = up ? Mathf.Max(start, 2 * end - _animeFrame) : Mathf.Min(end, 2 * start - _animeFrame);
                    }
                    else
                    {
                        _returning = false;
                        finished = EndOfPlay();
                        _animeFrame = up ? end : start;
                    }
                }
                break;
        }
        if (finished && AnimationFinished != null)
            AnimationFinished(this);
    }

    /// <summary>Counts a finished play; at the play count the sprite stops as finished.</summary>
    bool EndOfPlay()
    {
        _playedCount++;
        if (PlayCount <= 0 || _playedCount < PlayCount)
            return false;
        _isPlaying = false;
        _isFinished = true;
        return true;
    }
}
