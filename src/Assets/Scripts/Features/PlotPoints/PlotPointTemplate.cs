/*
 * Holds the scene setup for one plot point and drives its speech bubbles, shot bounds and
 * foreground parallax. Slots and offscreen bubbles are set up in the inspector. After Unity
 * deserializes the component, a name-to-slot table is rebuilt so that GetSlot and
 * SetDialogueForSlot can find slots by name. Shots are indexed by name on first use. Initialize
 * must run before the leftmost and rightmost shots are known, because CalculateBoundaryShots scans
 * only that index.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using SoltaVex.Core;
using static SoltaVex.RalleTo.Features.PlotPoints.Actions.Dialogue;
using SoltaVex.RalleTo.Features.PlotPoints.QuickSkip;

namespace SoltaVex.RalleTo.Features.PlotPoints
{
    [RequireComponent(typeof(Animator))]
    public class PlotPointTemplate : MonoBehaviour, ISerializationCallbackReceiver
    {
        /// <summary>
        /// One speaking position in the scene: where its character sits, its own speech bubble, and
        /// whether offscreen bubbles may stand in for it when it is off camera. The name is hidden
        /// in the inspector but still serialized, since it is the key used by the slot lookup.
        /// </summary>
        [System.Serializable]
        public class Slot
        {
            [HideInInspector, SerializeField] private string _name = null;
            [SerializeField] private Transform _gameObjectRoot = null;
            [HideInInspector] public GameObject addedGameObject = null;
            [SerializeField] private GameObject _speechBubble = null;
            [SerializeField] private bool _flipped = false;
            [SerializeField] private bool _useOffscreenSpeechBubbles = true;

            public string name => _name;
            public Transform gameObjectRoot => _gameObjectRoot;
            public GameObject speechBubble => _speechBubble;
            public bool useOffscreenSpeechBubbles => _useOffscreenSpeechBubbles;
            public bool flipped => _flipped;
        }

        /// <summary>
        /// A speech bubble shown at a screen edge for a slot that is outside the camera view,
        /// picked by its bubble type and by which edge it belongs to.
        /// </summary>
        [System.Serializable]
        private class OffscreenBubble
        {
            public enum Orientation
            {
                Left,
                Right
            }

            [SerializeField] private OffscreenBubbleType _type;
            [SerializeField] private Orientation _orientation;
            [SerializeField] private GameObject _gameObject;

            public OffscreenBubbleType type => _type;
            public Orientation orientation => _orientation;
            public GameObject gameObject => _gameObject;

            /// <summary>
            /// Matches on both fields; SetDialogueForSlot uses it to take the first configured
            /// bubble with the requested type and side.
            /// </summary>
            public bool Equals(OffscreenBubbleType type, Orientation orientation)
            {
                return _type == type && _orientation == orientation;
            }
        }

        // PlotPoints don't have controllers, this is as close as we'll get to that.
        // Also, the animator for the <SpecificPlotPoint> Controller is a sibling
        // on the same game object.
        private Animator _animator;
        /// <summary>
        /// Fetched on first access and cached; RequireComponent keeps an Animator on this object,
        /// so GetComponent finds one.
        /// </summary>
        public Animator animator
        {
            get
            {
                if (_animator == null)
                {
                    _animator = GetComponent<Animator>();
                }

                return _animator;
            }
        }

        [SerializeField] private GameObject _sceneRoot = null;
        public GameObject sceneRoot => _sceneRoot;

        [SerializeField] private List<Slot> _slots = null;
        /// <summary>
        /// Filled by OnAfterDeserialize, not by the inspector; GetSlot indexes it directly, so a
        /// name that was skipped or never added throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, Slot> _slotsLookup = new Dictionary<string, Slot>();

        [SerializeField] private List<OffscreenBubble> _offscreenBubbles = new List<OffscreenBubble>();

        public IEnumerable<string> slotNames => _slots.Select(slot => slot.name);
        public Slot GetSlot(string name) => _slotsLookup[name];

        [SerializeField] private List<GameObject> _shots = null;
        /// <summary>
        /// Stays null until BuildShotsLookup first runs, which is how that method knows the index
        /// is not yet built.
        /// </summary>
        private Dictionary<string, GameObject> _shotsLookup = null;

        [SerializeField] private GameObject _parallaxObject = null;
        private double _parallaxLeft = 0.0;
        private double _parallaxRight = 0.0;

        private GameObject _leftmostShot = null;
        private GameObject _rightmostShot = null;
        private Vector3 _leftmostFGLoc;
        private Vector3 _rightmostFGLoc;

        public IEnumerable<string> shots => _shots.Select(shot => shot.name);
        public GameObject leftmostShot => _leftmostShot;
        public GameObject rightmostShot => _rightmostShot;
        public Vector3 leftmostFGLoc => _leftmostFGLoc;
        public Vector3 rightmostFGLoc => _rightmostFGLoc;

        /// <summary>
        /// Builds the index if needed and then indexes it directly, so an unknown shot name throws
        /// KeyNotFoundException.
        /// </summary>
        public GameObject LookupShot(string lookup)
        {
            BuildShotsLookup();

            return _shotsLookup[lookup];
        }

        [SerializeField] private GameObject _continueButton = null;

        /// <summary>
        /// Builds the index only once per instance. Null entries are skipped, and when two shots
        /// share a name the first one in the list wins.
        /// </summary>
        private void BuildShotsLookup()
        {
            if (_shotsLookup == null)
            {
                _shotsLookup = new Dictionary<string, GameObject>();

                for (int i = 0; i < _shots.Count; i++)
                {
                    if (_shots[i] != null && !_shotsLookup.ContainsKey(_shots[i].name))
                    {
                        _shotsLookup.Add(_shots[i].name, _shots[i]);
                    }
                }
            }
        }

        public void Initialize()
        {
            BuildShotsLookup();
            CalculateBoundaryShots();
        }

        /// <summary>
        /// Finds the shots with the smallest and largest local x among the indexed shots. The first
        /// shot visited fills both, and the strict comparisons keep the earlier shot when two shots
        /// share the same x. Nothing happens if the index has not been built, which is why
        /// Initialize builds it first.
        /// </summary>
        public void CalculateBoundaryShots()
        {
            if (_shotsLookup != null)
            {
                for (int i = 0; i < _shotsLookup.Count; i++)
                {
                    GameObject shot = _shotsLookup.ElementAt(i).Value;

                    if (shot != null)
                    {
                        if (_leftmostShot == null)
                        {
                            _leftmostShot = shot;
                        }
                        else if (shot.transform.localPosition.x < _leftmostShot.transform.localPosition.x)
                        {
                            _leftmostShot = shot;
                        }

                        if (_rightmostShot == null)
                        {
                            _rightmostShot = shot;
                        }
                        else if (_rightmostShot.transform.localPosition.x < shot.transform.localPosition.x)
                        {
                            _rightmostShot = shot;
                        }
                    }
                }
            }
        }

        public void EnableFGObjects(bool enable)
        {
            if (_parallaxObject != null)
            {
                _parallaxObject.SetActive(enable);
            }
        }

        /// <summary>
        /// Slides the foreground sideways across its own width minus the margin. For example, a
        /// width of 1000 and a margin of 100 give 900, so a value of 0 puts x at -450, 0.5 puts it
        /// at 0 and 1 puts it at 450. Only x changes; y and z are kept.
        /// </summary>
        public void UpdateFGParallax(double percentageFromLeft, double marginFactor)
        {
            if (_parallaxObject != null)
            {
                RectTransform r = _parallaxObject.GetComponent<RectTransform>();

                double width = r.rect.width - marginFactor;
                double midpoint = width * percentageFromLeft;

                _parallaxObject.transform.localPosition = new Vector3((float)(-width * 0.5 + midpoint),
                    _parallaxObject.transform.localPosition.y, _parallaxObject.transform.localPosition.z);
            }
        }

        public void PlayAnimation(Animation root, AnimationClip animation)
        { }

        public void StopAnimation(Animation root, AnimationClip animation)
        { }

        public void SetContinueButtonActive(bool state)
        {
            if (_continueButton != null)
            {
                _continueButton.gameObject.SetActive(state);
            }
        }

        public IEnumerator WaitForAnimation(Animation root, AnimationClip animation)
        {
            yield break;
        }

        public void SkipAllAnimations()
        { }

        public void StopAllAnimations()
        { }

        /// <summary>
        /// Every slot bubble and every offscreen bubble is hidden first, so at most one bubble
        /// shows afterwards. A null or empty text just clears them all.
        /// </summary>
        public void SetDialogueForSlot(string slotName, string text, OffscreenBubbleType offscreenBubbleType)
        {
            foreach (Slot slot in _slots)
            {
                slot.speechBubble.SetActive(false);
            }

            foreach (OffscreenBubble bubble in _offscreenBubbles)
            {
                bubble.gameObject.SetActive(false);
            }

            if (!string.IsNullOrEmpty(text))
            {
                Slot slot = _slotsLookup[slotName];
                // Viewport x runs from 0 at the left edge to 1 at the right edge, so a value
                // outside that range means the slot is off camera on that side. For example, 1.2
                // selects the right-edge bubble.
                Vector3 slotPosInCameraBounds = Camera.main.WorldToViewportPoint(slot.gameObjectRoot.position);
                GameObject bubbleToUse;

                if (slotPosInCameraBounds.x > 1.0f && slot.useOffscreenSpeechBubbles)
                {
                    var offscreenBubble =
                        _offscreenBubbles.Find(bubble => bubble.Equals(offscreenBubbleType, OffscreenBubble.Orientation.Right));
                    bubbleToUse = offscreenBubble?.gameObject;
                }
                else if (slotPosInCameraBounds.x < 0.0f && slot.useOffscreenSpeechBubbles)
                {
                    var offscreenBubble =
                        _offscreenBubbles.Find(bubble => bubble.Equals(offscreenBubbleType, OffscreenBubble.Orientation.Left));
                    bubbleToUse = offscreenBubble?.gameObject;
                }
                else
                {
                    bubbleToUse = slot.speechBubble;
                }

                // Falls back to the slot's own bubble when no offscreen bubble matches the
                // requested type and side.
                if (bubbleToUse == null)
                {
                    bubbleToUse = slot.speechBubble;
                }

                bubbleToUse.SetActive(true);

                var tmpText = bubbleToUse.GetComponentInChildren<TMPro.TextMeshProUGUI>();
                // Re-assigning the shader forces TextMeshPro to load the correct shader
                // instead of falling back to the default one.
                tmpText.fontMaterial.shader = Shader.Find(tmpText.fontMaterial.shader.name);
                tmpText.text = text;
            }
        }

        #region ISerializationCallbackReceiver

        public void OnBeforeSerialize() {}

        /// <summary>
        /// Rebuilds the slot table from the serialized list. Slots with an empty name are left out,
        /// and for a repeated name the first slot wins.
        /// </summary>
        public void OnAfterDeserialize()
        {
            _slotsLookup = new Dictionary<string, Slot>();

            foreach (Slot slot in _slots)
            {
                if (!string.IsNullOrEmpty(slot.name) && !_slotsLookup.ContainsKey(slot.name))
                {
                    _slotsLookup.Add(slot.name, slot);
                }
            }
        }

        #endregion
    }
}
