/*
 * Animates one slot reel as three sprites scrolled by a float offset measured in symbol heights.
 * Roll starts acceleration per physics step, capped at maxSpeed. StopAt fixes a target offset
 * three symbols ahead and lets the reel overrun it. The negative powerToStop then pulls the offset
 * back onto the target, where it snaps. GetSymbolAtOffset forces the chosen symbol at the target
 * offset, and UpdateSymbols places and clips the sprites after each offset change.
 */
using System.Linq;
using UnityEngine;

namespace TallaZa.SlotMachine
{
    public class Reel : MonoBehaviour
    {
        public SlotMachine slot;
        public UISprite[] uiSymbols = new UISprite[3]; // must be 3
        public float initialSpeed;	// on Roll
        public float powerToAccelerate;	// on Roll
        public float powerToStop;	// on StopAt
        public float maxSpeed;
        public float overrunToStop;	// on StopAt
        public float gridHeight;
        public float displayHeight;
        public bool randomOnStart = true;	// start anim from random symbol at first
        public bool debug;

        /// <summary>
        /// Offset at which the reel comes to rest. It starts at int.MinValue, so no rounded offset
        /// matches it before the first StopAt. It keeps its value after stopping, so the target
        /// symbol stays mapped there.
        /// </summary>
        int offsetToStop = int.MinValue;
        int symbolIndexToStop = -1;

        bool accelerating;
        int stopping;	//0: none, 1: request stop, 2: decelerating;
        float speed;
        float offset;

        public SlotMachineSymbol CenterSymbol {
            get {
                float dist;
                return GetSymbolAtOffset(offset, out dist);
            }
        }
        public bool Rolling { get { return speed != 0 || accelerating || stopping > 0; } }

        SlotMachineSymbol[] lastSymbols = new SlotMachineSymbol[3];
        UITweener[] tweens;	// icon shake, icon blink and etc

        void Awake() {
            if (uiSymbols.Length != 3) {
                Debug.LogError("uiSymbols must be consists of 3 UISprite.");
                // Disabling the component keeps FixedUpdate from running, since UpdateSymbols
                // indexes exactly three sprites.
                enabled = false;
                return;
            }
            for (int i = 0; i < 3; i++) {
                // Vertical fill lets UpdateSymbols clip a sprite at the display edge through
                // fillAmount.
                uiSymbols[i].type = UISprite.Type.Filled;
                uiSymbols[i].fillDirection = UISprite.FillDirection.Vertical;
            }
            if (powerToAccelerate <= 0)
                Debug.LogWarning("powerToAccelerate must be positive value.");
            if (powerToStop >= 0)
                Debug.Log("powerToStop must be negative value.");

            tweens = GetComponentsInChildren<UITweener>();
            for (int i = 0; i < tweens.Length; i++) {
                tweens[i].Reset();
                tweens[i].enabled = false;
            }
        }
        void Start() {
            // initial symbol
            if (slot != null && slot.Symbols != null) {
                if (randomOnStart)
                    RollImmdediatelyAtRandom();
                else {
                    offset = 0;
                    UpdateSymbols();
                }
            }
        }
        public void RollImmdediatelyAtRandom() {
            if (slot == null || slot.Symbols == null) {
                Debug.LogWarning("symbols not set.");
                return;
            }
            // The integer overload of Random.Range excludes its upper bound, so the offset lands
            // on a grid center from 0 to Count - 1.
            offset = Random.Range(0, slot.Symbols.Count);
            UpdateSymbols();
        }

        void FixedUpdate() {
            float acceleration = 0;
            if (accelerating)
                acceleration = powerToAccelerate;
            else if (stopping == 2) // accelerating to stop
                acceleration = powerToStop;

            float deltaSpeed;
            if (acceleration != 0) {
                deltaSpeed = acceleration * Time.fixedDeltaTime;
                // Only the upper bound is clamped. While decelerating, the speed passes zero and
                // turns negative, which moves the offset backward.
                speed = Mathf.Min(speed + deltaSpeed, maxSpeed);
            }
            float lastOffset = offset;

            float deltaOffset = 0;
            if (Mathf.Abs(speed) > 0) {
                deltaOffset = speed * Time.fixedDeltaTime;
                offset += deltaOffset;
            }
            if (stopping == 1) { // requesting to stop
                // Example: a target of 10 with overrunToStop 0.5 switches to deceleration once the
                // offset reaches 10.5.
                if (offset >= offsetToStop + overrunToStop)
                    stopping = 2; // toggle to accelerate to stop (offet will go backward in next FixedUpdate)
            } else if (stopping == 2 && offset <= offsetToStop) {
                // stope speed is over target offet, set it as arrived
                speed = 0;
                offset = offsetToStop;
                stopping = 0;
            }

            if (!Mathf.Approximately(offset, lastOffset))
                UpdateSymbols();
        }
        void UpdateSymbols() {
            float half = displayHeight / 2;
            float hhalf = -displayHeight / 2;
            for (int i = 0; i < 3; i++) {
                float dist;
                var cell = uiSymbols[i];
                // Cell i shows the symbol at offset - 1, offset and offset + 1, so cell 1 is the
                // center.
                var symbol = GetSymbolAtOffset(offset + i - 1, out dist);
                if (symbol != lastSymbols[i]) {
                    cell.SetSpriteImage(symbol.Sprite, true);
                    lastSymbols[i] = symbol;
                }
                var pos = gridHeight * (i - 1 + dist);
                cell.cachedTransform.localPosition = new Vector3(0, pos, 0);
                var height = cell.cachedTransform.localScale.y;
                var upper = pos + height / 2;
                var lower = pos - height / 2;
                // Example: displayHeight 300, pos 120 and height 100 give upper 170, which is
                // above 150, and lower 70, so fillAmount becomes 0.8.
                if (upper > half) {
                    cell.invert = false;
                    cell.fillAmount = (half - lower) / height;
                } else if (lower < hhalf) {
                    cell.invert = true;
                    cell.fillAmount = (upper - hhalf) / height;
                } else {
                    cell.fillAmount = 1;
                }
            }
        }

        public void Roll() {
            // A second Roll while accelerating is ignored. A Roll during deceleration clears
            // stopping and restarts from initialSpeed.
            if (accelerating) return;
            accelerating = true;
            stopping = 0;
            speed = initialSpeed;
        }
        public void StopAt(int targetIdx) {
            // Only an accelerating reel can be stopped, so a second StopAt before the next Roll
            // does nothing.
            if (!accelerating) return;
            accelerating = false;
            stopping = 1;
            // Example: offset 7.4 rounds to 7, giving a target of 10 and leaving three symbols of
            // travel.
            offsetToStop = Mathf.RoundToInt(offset) + 3;
            symbolIndexToStop = targetIdx;
        }
        public void StopAt(SlotMachineSymbol symbol) {
            // Collects the indices of all layout entries equal to the symbol; PickRandom then
            // chooses one of them.
            var candidates = slot.Symbols.Select((s, i) => new { Index = i, Symbol = s }).Where(s => s.Symbol == symbol);
            if (!candidates.Any()) {
                Debug.LogWarning("there are no specified symbols: " + symbol);
                return;
            }
            StopAt(candidates.PickRandom().Index);
        }
        public void StopAt(string symbolName) {
            var candidates = slot.Symbols.Select((s, i) => new { Index = i, Symbol = s }).Where(s => s.Symbol.Name == symbolName);
            if (!candidates.Any()) {
                Debug.LogWarning("there are no specified symbols: " + symbolName);
                return;
            }
            StopAt(candidates.PickRandom().Index);
        }


        public SlotMachineSymbol GetSymbolAtOffset(float offset, out float distanceToGridCenter) {
            var symbols = slot.Symbols;
            int baseInt = Mathf.RoundToInt(offset);
            int idx;
            int count = symbols.Count;
            // The target offset always shows the requested index, whatever the plain modular
            // mapping would give.
            if (baseInt == offsetToStop) {
                idx = symbolIndexToStop;
            } else if (baseInt == offsetToStop - 1 || baseInt == offsetToStop + 1) {
                int adjuster;
                // Each neighbour of the target starts from the index the plain mapping gives one
                // step further out. It then steps forward past that index and past the target
                // index. Example: with 5 symbols, target offset 10 and index 2, offset 9 starts
                // from 3 and shows 4, and offset 11 starts from 2 and shows 3.
                if (baseInt == offsetToStop - 1)
                    adjuster = (int)Mathf.Repeat(baseInt - 1, count);
                else
                    adjuster = (int)Mathf.Repeat(baseInt + 1, count);
                idx = adjuster;
                for (int i = 0; i < count; i++) {
                    idx = (idx + 1) % count;
                    if (idx != adjuster && idx != symbolIndexToStop)
                        break;
                }
            } else
                idx = (int)Mathf.Repeat(baseInt, count);
            // Rounding keeps this between -0.5 and 0.5. It is negative when the offset is past the
            // grid center.
            distanceToGridCenter = baseInt - offset; // 0 if on grid center
            return symbols.Entities[idx];
        }

        public void OnRichi() {
            PlayTweens();
        }
        public void OnWon() {
            PlayTweens();
        }
        void PlayTweens() {
            for (int i = 0; i < tweens.Length; i++) {
                var tween = tweens[i];
                tween.Reset();
                tween.enabled = true;
            }
        }

        public enum Direction
        {
            None = 0, Forward = 1, Reverse = -1,
        }
    }
}
