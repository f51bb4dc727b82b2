/*
 * Popup for editing one station: open stores the PieceInstance, places the panel over it on screen
 * and refreshes the buttons. Four type buttons set the station type to 0 to 3, and four passenger
 * buttons toggle generateType0 to generateType3. Every click then runs updateStation, which
 * redraws button alphas and reassigns stationProperties so the station's materials follow the
 * type. close clears the current station and fades the panel out.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor {
    public class StationEditUI : MonoBehaviour {
        [SerializeField] private Button stationButton1, stationButton2, stationButton3, stationButton4;
        [SerializeField] private Button passengerButton1, passengerButton2, passengerButton3, passengerButton4;
        [SerializeField] private Fade darken;

        private PieceInstance currentStation;

        [Range(0, 1)] public float disabledAlpha = 0.6f;

        public void open(PieceInstance instance) {
            this.currentStation = instance;
            gameObject.SetActive(true);
            RectTransform rect = GetComponent<RectTransform>();
            // The rect is reset to its anchor first, since its own position moves the local space
            // the screen point is converted into. The result then becomes the anchored position,
            // putting the pivot over the station.
            rect.anchoredPosition = Vector2.zero;
            // A null camera is what a screen-space overlay canvas uses. On failure the error is
            // logged and localPoint is still applied.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, Camera.main.WorldToScreenPoint(instance.gameObject.transform.position), null, out Vector2 localPoint)) {
                Debug.LogError("Station is not within UI", this);
            }
            rect.anchoredPosition = localPoint;
            updateStation();
        }

        public void close() {
            if (currentStation == null) { return; } // we already closed this frame: do nothing
            currentStation = null; // prevent multiple closes
            // The Unity bool check on this skips the fade when the component has already been
            // destroyed.
            if (this && gameObject != null) {
                if (darken != null) {
                    darken.fadeOut();
                }
                GetComponent<Pop>().perform(0, true); // fade away smooth, call close callback when done
            }
        }

        private void Awake() {
            // Listeners read currentStation when clicked, so they only work while a station is
            // open.
            stationButton1.onClick.AddListener(() => { currentStation.stationProperties.type = 0; updateStation(); });
            stationButton2.onClick.AddListener(() => { currentStation.stationProperties.type = 1; updateStation(); });
            stationButton3.onClick.AddListener(() => { currentStation.stationProperties.type = 2; updateStation(); });
            stationButton4.onClick.AddListener(() => { currentStation.stationProperties.type = 3; updateStation(); });

            passengerButton1.onClick.AddListener(() => { currentStation.stationProperties.generateType0 = !currentStation.stationProperties.generateType0; updateStation(); });
            passengerButton2.onClick.AddListener(() => { currentStation.stationProperties.generateType1 = !currentStation.stationProperties.generateType1; updateStation(); });
            passengerButton3.onClick.AddListener(() => { currentStation.stationProperties.generateType2 = !currentStation.stationProperties.generateType2; updateStation(); });
            passengerButton4.onClick.AddListener(() => { currentStation.stationProperties.generateType3 = !currentStation.stationProperties.generateType3; updateStation(); });
        }

        private void updateStation() {
            // All type buttons are dimmed, then only the one matching type is brought to full
            // alpha; type 2 lights stationButton3.
            setColorDeselected(stationButton1);
            setColorDeselected(stationButton2);
            setColorDeselected(stationButton3);
            setColorDeselected(stationButton4);
            switch (currentStation.stationProperties.type) {
                case 0: setColorSelected(stationButton1);
                    break;
                case 1: setColorSelected(stationButton2);
                    break;
                case 2: setColorSelected(stationButton3);
                    break;
                case 3: setColorSelected(stationButton4);
                    break;
                // An out-of-range type logs and returns before the passenger buttons are updated
                // and before the materials are reloaded.
                default: Debug.LogError("Station type number " + currentStation.stationProperties.type + " not valid", currentStation.gameObject); return;
            }
            // Each passenger button shows full alpha when its generate flag is on and
            // disabledAlpha when off.
            if (currentStation.stationProperties.generateType0) {
                setColorSelected(passengerButton1);
            } else {
                setColorDeselected(passengerButton1);
            }
            if (currentStation.stationProperties.generateType1) {
                setColorSelected(passengerButton2);
            } else {
                setColorDeselected(passengerButton2);
            }
            if (currentStation.stationProperties.generateType2) {
                setColorSelected(passengerButton3);
            } else {
                setColorDeselected(passengerButton3);
            }
            if (currentStation.stationProperties.generateType3) {
                setColorSelected(passengerButton4);
            } else {
                setColorDeselected(passengerButton4);
            }
            // trigger stationProperties setter to reload materials
            currentStation.stationProperties = currentStation.stationProperties;
        }

        private void setColorDeselected(Button button) {
            // Only alpha changes and the image keeps its colour, so with the default 0.6 a dimmed
            // button is 60 percent opaque.
            Image image = button.GetComponent<Image>();
            Color color = image.color;
            color.a = disabledAlpha;
            image.color = color;
        }

        private void setColorSelected(Button button) {
            Image image = button.GetComponent<Image>();
            Color color = image.color;
            color.a = 1f;
            image.color = color;
        }

        private void OnEnable() {
            darken?.fadeIn();
        }
    }
}
