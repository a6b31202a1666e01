/*
 * Draws an on-screen panel showing a vehicle's protection flags, its radio station and, for flying
 * vehicles, its altitude, while the player sits in a vehicle held in an avatar's ActiveVehicles.
 * On each tick the Tick handler calls ShowSavedVehicleDetails when the window is enabled in
 * MainScript. It then either passes a game control press to the KeyUp toggle or forces the panel
 * to stay shown. ShowSavedVehicleDetails rebuilds the panel on every shown tick, slides it up one
 * unit per tick, and hides it once it has slid far enough and its tick counter reaches 300. The
 * fields _panelHidden, _posHeight, _removeDetailsPanelCountDown and _readyToRemove carry this
 * state between ticks, and both handlers share them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GTA;
using GTA.Native;

namespace GTA5_VEHICLES_PERSISTENCE
{
    /// <summary>
    /// This script draws the sliding details panel each tick while the player sits in a saved
    /// vehicle and hides it after a timeout or on a key toggle.
    /// </summary>
    internal class SavedVehicleDetailsScript : Script
    {
        /// <summary>
        /// Replaced by a new container on every drawn tick at the current _posHeight, so what is
        /// drawn always reflects the vehicle's flags on that tick.
        /// </summary>
        UIContainer _osdContainer;

        /// <summary>
        /// Y coordinate of the panel's top edge. It stays between 599 and 651: it starts at or
        /// resets to 651, and it drops by one per drawn tick until it reaches 599.
        /// </summary>
        private int _posHeight;
        /// <summary>
        /// Only the all-character-vehicles branch of ShowSavedVehicleDetails writes this. It is
        /// true while the current vehicle was found in some avatar's ActiveVehicles.
        /// </summary>
        public bool IN_A_P_V_VEHICLE { get; private set; }


        /// <summary>
        /// Maps the identifier held in MainScript.ACTIVE_RADIO_STATION to the text shown in the
        /// panel. Any non-blank identifier looked up here must be one of these keys, because the
        /// Dictionary indexer throws KeyNotFoundException for a missing key.
        /// </summary>
        public Dictionary<string, string> IN_GAME_RADIO_NAME = new Dictionary<string, string>()
        {
            { "LosSantosRockRadio", "Los Santos Rock Radio" },
            { "NonStopPopFM", "Non Stop Pop FM" },
            { "RadioLosSantos", "Radio Los Santos" },
            { "ChannelX", "Channel X" },
            { "WestCoastTalkRadio", "West Coast Talk Radio" },
            { "RebelRadio", "Rebel Radio" },
            { "SoulwaxFM", "Soulwax FM" },
            { "EastLosFM", "East Los FM" },
            { "WestCoastClassics", "West Coast Classics" },
            { "TheBlueArk", "Blue Ark" },
            { "WorldWideFM", "WorldWide FM" },
            { "FlyloFM", "Flylo FM" },
            { "TheLowdown", "Lowdown 91 1" },
            { "TheLab", "The Lab" },
            { "RadioMirrorPark", "Radio Mirror Park" },
            { "Space", "Space 103 2" },
            { "VinewoodBoulevardRadio", "Vinewood Bld Radio" },
            { "SelfRadio", "Self Radio" },
            { "BlaineCountyRadio", "Blaine County Radio" },
            { "RadioOff", "RADIO OFF" }
        };

        public SavedVehicleDetailsScript()
        {
            Tick += OnScreenDisplayScript_Tick;
            KeyUp += OnScreenDisplayScript_KeyUp;

            _panelHidden = true;
            // 651 is the starting Y of the slide. It is 52 units below the resting Y of 599 that
            // ShowSavedVehicleDetails stops at.
            _posHeight = 651;

            _osdContainer = new UIContainer(new Point(220, _posHeight), new Size(150, 100), Color.FromArgb(50, Color.Black));
        }

        void OnScreenDisplayScript_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == MainScript.SHOW_SAVED_VEHICLE_DETAILS_KEY)
            {
                // Flipping _panelHidden shows or hides the panel. Resetting the countdown gives a
                // panel that has just been shown a fresh 300 ticks before it hides itself.
                _panelHidden = !_panelHidden;
                _removeDetailsPanelCountDown = 0;
            }
        }

        void OnScreenDisplayScript_Tick(object sender, EventArgs e)
        {
            // With the window disabled, nothing is drawn and none of the panel state changes,
            // including the key toggle's effect.
            if (MainScript.ENABLE_SAVED_VEHICLE_DETAILS_WINDOW == 1)
            {
                ShowSavedVehicleDetails();

                if (MainScript.AUTO_HIDE_SAVED_VEHICLES_DETAILS_AT_START_UP == 1)
                {
                    // When the game reports this control as just pressed, the KeyUp handler runs
                    // with the configured key. That gives the same show/hide flip and countdown
                    // reset as a keyboard press.
                    if (Function.Call<bool>(Hash.IS_CONTROL_JUST_PRESSED, 2, 48))
                    {
                        OnScreenDisplayScript_KeyUp(this, new KeyEventArgs(MainScript.SHOW_SAVED_VEHICLE_DETAILS_KEY));
                    }
                }
                else
                {
                    // This runs after ShowSavedVehicleDetails on every tick in this mode. The
                    // countdown that ShowSavedVehicleDetails has just raised to 1 goes back to 0,
                    // so it never reaches 300 and the panel never hides itself. A key flip is also
                    // undone on the next tick.
                    _panelHidden = false;
                    _removeDetailsPanelCountDown = 0;
                }

            }
        }

        /// <summary>
        /// True means ShowSavedVehicleDetails builds and draws nothing. It is set by the key
        /// toggle, by the 300-tick timeout and by the branches that handle being outside a saved
        /// vehicle.
        /// </summary>
        private bool _panelHidden;
        /// <summary>
        /// Marks that the slide has passed Y 609, which is one of the two conditions for the
        /// timeout hide.
        /// </summary>
        private bool _readyToRemove;


        /// <summary>
        /// Runs once per tick from the Tick handler. The two top-level branches differ only in how
        /// they decide whether the current vehicle is saved: by the active avatar alone, or by
        /// every avatar in MainScript.SCRIPT_HEART.
        /// </summary>
        private void ShowSavedVehicleDetails()
        {

            if (!MainScript.ALL_CHARACTER_VEHICLES_MOD)
            {
                // ContainsValue compares the player's current vehicle against the vehicles of
                // MainScript.ACTIVE_AVATAR only. A vehicle saved by another character falls into
                // the else branch here.
                if (Game.Player.Character.IsInVehicle() && MainScript.ACTIVE_AVATAR.ActiveVehicles.ContainsValue(Game.Player.Character.CurrentVehicle))
                {
                    if (_panelHidden == false)
                    {
                        // Stops the slide at 599. Starting from 651, the panel reaches its resting
                        // place on the 52nd drawn tick and stays there.
                        if (_posHeight != 599)
                        {
                            _posHeight -= 1;
                        }

                        _osdContainer = new UIContainer(new Point(230, _posHeight), new Size(170, 110), Color.FromArgb(50, Color.Black));

                        // The title strip is a child container 170 wide and 40 high at the panel's
                        // origin. The title, N.V.P.U and altitude texts are placed inside it.
                        var title = new UIContainer(new Point(0, 0), new Size(170, 40), Color.FromArgb(170, 0, 76, 153));

                        var txt = new UIText("Saved Vehicle Details", new Point(75, 8), 0.3f, Color.White, GTA.Font.Monospace, true);                

                        title.Items.Add(txt);

                        // Visibility is controlled by colour rather than by leaving the item out.
                        // The label is cyan when UPDATE_SAVED_VEHICLES_POSITIONS is not 1, and
                        // Transparent otherwise.
                        var notPositionUpdated = new UIText("N.V.P.U", new Point(5, 25), 0.2f, MainScript.UPDATE_SAVED_VEHICLES_POSITIONS == 1 ? Color.Transparent : Color.Cyan);
                        title.Items.Add(notPositionUpdated);

                        var showAltIfFlyingVehicle = new UIText("Alt : ", new Point(90, 25), 0.2f, Game.Player.Character.IsInFlyingVehicle ? Color.White : Color.Transparent);
                        title.Items.Add(showAltIfFlyingVehicle);

                        var altitude = Game.Player.Character.CurrentVehicle.HeightAboveGround;
                        // The custom format pads to three integer digits and one decimal and
                        // copies " ft" literally. For example, 12.34 becomes "012.3 ft". The label
                        // and the value are always added, but both are Transparent unless the
                        // vehicle is flying.
                        var altValue = new UIText(altitude.ToString("000.0 ft"), new Point(110, 25), 0.2f, Game.Player.Character.IsInFlyingVehicle ? Color.Cyan : Color.Transparent);
                        title.Items.Add(altValue);

                        var bpt = new UIText("BulletProof Tyre", new Point(35, 45), 0.25f, Color.White, GTA.Font.Monospace, true, false, true);

                        // The answer is the inverse of CanTiresBurst: tyres that cannot burst show
                        // "YES", in lime. Every YES/NO row is lime for "YES" and red for "NO".
                        _bpt_value = Game.Player.Character.CurrentVehicle.CanTiresBurst ? "NO" : "YES";

                        var bpt_value = new UIText(_bpt_value, new Point(150, 45), 0.25f, _bpt_value == "YES" ? Color.Lime : Color.Red, GTA.Font.Monospace, true, false, true);


                        var ivc = new UIText("Invincible", new Point(23, 55), 0.25f, Color.White, GTA.Font.Monospace, true, false, true);
                        _ivc_value = Game.Player.Character.CurrentVehicle.IsInvincible ? "YES" : "NO";

                        var ivc_value = new UIText(_ivc_value, new Point(150, 55), 0.25f, _ivc_value == "YES" ? Color.Lime : Color.Red, GTA.Font.Monospace, true, false, true);

                        var frt = new UIText("Radio Station Name", new Point(39, 95), 0.25f, Color.White, GTA.Font.Monospace, true, false, true);

                        // A blank or null station shows a single space instead of going through
                        // the lookup. Any other value goes through IN_GAME_RADIO_NAME.
                        RDN = !string.IsNullOrWhiteSpace(MainScript.ACTIVE_RADIO_STATION) ? IN_GAME_RADIO_NAME[MainScript.ACTIVE_RADIO_STATION] : " ";

                        var frtv = new UIText(RDN, new Point(125, 95), 0.25f, Color.Lime, GTA.Font.Monospace, true, false, true);


                        _osdContainer.Items.Add(frt);
                        _osdContainer.Items.Add(frtv);

                        // For an invincible vehicle, the fireproof, explosion-proof and
                        // bulletproof-body rows at Y 65, 75 and 85 are left out. The radio row
                        // stays at Y 95, leaving that band empty.
                        if (_ivc_value != "YES")
                        {
                            var fpt = new UIText("Fireproof", new Point(22, 65), 0.25f, Color.White, GTA.Font.Monospace, true, false, true);

                            _fp_v = Game.Player.Character.CurrentVehicle.IsFireProof ? "YES" : "NO";

                            var fp_v = new UIText(_fp_v, new Point(150, 65), 0.25f, _fp_v == "YES" ? Color.Lime : Color.Red, GTA.Font.Monospace, true, false, true);

                            _osdContainer.Items.Add(fpt);
                            _osdContainer.Items.Add(fp_v);

                            var ept = new UIText("Explosion Proof", new Point(33, 75), 0.25f, Color.White, GTA.Font.Monospace, true, false, true);
                            _ep_v = Game.Player.Character.CurrentVehicle.IsExplosionProof ? "YES" : "NO";

                            var ep_v = new UIText(_ep_v, new Point(150, 75), 0.25f, _ep_v == "YES" ? Color.Lime : Color.Red, GTA.Font.Monospace, true, false, true);


                            _osdContainer.Items.Add(ept);
                            _osdContainer.Items.Add(ep_v);

                            var bbpt = new UIText("BulletProof Body", new Point(35, 85), 0.25f, Color.White, GTA.Font.Monospace, true, false, true);
                            _bpb_v = Game.Player.Character.CurrentVehicle.IsBulletProof ? "YES" : "NO";

                            var bpb_v = new UIText(_bpb_v, new Point(150, 85), 0.25f, _bpb_v == "YES" ? Color.Lime : Color.Red, GTA.Font.Monospace, true, false, true);

                            _osdContainer.Items.Add(bbpt);
                            _osdContainer.Items.Add(bpb_v);

                            var fRt = new UIText("Radio Station Name", new Point(34, 95), 0.25f, Color.White, GTA.Font.Monospace, true, false, true);

                            RDN = !string.IsNullOrWhiteSpace(MainScript.ACTIVE_RADIO_STATION) ? IN_GAME_RADIO_NAME[MainScript.ACTIVE_RADIO_STATION] : " ";

                            var fRtV = new UIText(RDN, new Point(110, 95), 0.25f, Color.Lime, GTA.Font.Monospace, true, false, true);


                            _osdContainer.Items.Add(frt);
                            _osdContainer.Items.Add(frtv);
                        }

                        // Children are drawn relative to _osdContainer's position, so the whole
                        // layout moves with _posHeight as the panel slides.
                        _osdContainer.Items.Add(title);
                        _osdContainer.Items.Add(txt);
                        _osdContainer.Items.Add(bpt);
                        _osdContainer.Items.Add(bpt_value);
                        _osdContainer.Items.Add(ivc);
                        _osdContainer.Items.Add(ivc_value);


                        // One Draw per tick while shown. Once _panelHidden turns true, this method
                        // builds and draws nothing on later ticks.
                        _osdContainer.Draw();

                        // Counts drawn ticks since the last reset by the key toggle, the Tick
                        // handler or a leave-vehicle branch. It only grows while the panel is
                        // shown.
                        _removeDetailsPanelCountDown++;

                        // _posHeight starts at 651 and drops by one per drawn tick, so it reaches
                        // 609 on the 42nd drawn tick. _readyToRemove is never cleared anywhere,
                        // so once set it stays set for later entries.
                        if (_posHeight == 609)
                        {
                            _readyToRemove = true;
                        }

                        // The panel hides only when both conditions hold: it has slid past 609,
                        // and at least 300 ticks (5 * 60) have been counted since the last reset.
                        // After that, _panelHidden stays true until the key toggles it again or
                        // the player leaves the vehicle.
                        if (_readyToRemove && _removeDetailsPanelCountDown >= 5 * 60)
                        {
                            _panelHidden = true;
                        }
                    }
                }
                else
                {
                    // Reached on foot or in a vehicle that the active avatar has not saved. With
                    // the setting on, the state is reset so the next saved vehicle the player
                    // enters slides the panel in from 651 with a fresh countdown. With it off, the
                    // panel stays hidden until it is toggled.
                    if (MainScript.SHOW_SAVED_VEHICLE_DETAILS_WINDOW_WHEN_ENTERING_SAVED_VEHICLE == 1)
                    {
                        _panelHidden = false;
                        _posHeight = 651;
                        _removeDetailsPanelCountDown = 0;
                    }
                    else
                    {
                        _panelHidden = true;
                    }
                }
            }
            else
            {
                if (Game.Player.Character.IsInVehicle())
                {
                    // The flag is true and the loop stops at the first avatar whose ActiveVehicles
                    // holds the current vehicle. Each non-matching avatar sets it false. If
                    // SCRIPT_HEART is empty, the body never runs and the flag keeps its value from
                    // the previous tick.
                    foreach (var avatar in MainScript.SCRIPT_HEART.Values)
                    {
                        if (avatar.ActiveVehicles.ContainsValue(Game.Player.Character.CurrentVehicle))
                        {
                            IN_A_P_V_VEHICLE = true;
                            break;
                        }

                        IN_A_P_V_VEHICLE = false;
                    }

                    if (IN_A_P_V_VEHICLE)
                    {
                        if (_panelHidden == false)
                        {
                            // Same slide, layout, drawing and timeout rules as the single-avatar
                            // branch above, applied to a vehicle saved by any avatar.
                            if (_posHeight != 599)
                            {
                                _posHeight -= 1;
                            }

                            _osdContainer = new UIContainer(new Point(230, _posHeight), new Size(170, 110), Color.FromArgb(50, Color.Black));

                            var title = new UIContainer(new Point(0, 0), new Size(170, 40), Color.FromArgb(170, 0, 76, 153));

                            var txt = new UIText("Saved Vehicle Details", new Point(75, 8), 0.3f, Color.White, GTA.Font.Monospace, true);

                            title.Items.Add(txt);

                            var notPositionUpdated = new UIText("N.V.P.U", new Point(5, 25), 0.2f, MainScript.UPDATE_SAVED_VEHICLES_POSITIONS == 1 ? Color.Transparent : Color.Cyan);
                            title.Items.Add(notPositionUpdated);

                            var showAltIfFlyingVehicle = new UIText("Alt : ", new Point(90, 25), 0.2f, Game.Player.Character.IsInFlyingVehicle ? Color.White : Color.Transparent);
                            title.Items.Add(showAltIfFlyingVehicle);

                            var altitude = Game.Player.Character.CurrentVehicle.HeightAboveGround;
                            var altValue = new UIText(altitude.ToString("000.0 ft"), new Point(110, 25), 0.2f, Game.Player.Character.IsInFlyingVehicle ? Color.Cyan : Color.Transparent);
                            title.Items.Add(altValue);

                            var bpt = new UIText("BulletProof Tyre", new Point(35, 45), 0.25f, Color.White, GTA.Font.Monospace, true, false, true);

                            _bpt_value = Game.Player.Character.CurrentVehicle.CanTiresBurst ? "NO" : "YES";

                            var bpt_value = new UIText(_bpt_value, new Point(150, 45), 0.25f, _bpt_value == "YES" ? Color.Lime : Color.Red, GTA.Font.Monospace, true, false, true);


                            var ivc = new UIText("Invincible", new Point(23, 55), 0.25f, Color.White, GTA.Font.Monospace, true, false, true);
                            _ivc_value = Game.Player.Character.CurrentVehicle.IsInvincible ? "YES" : "NO";

                            var ivc_value = new UIText(_ivc_value, new Point(150, 55), 0.25f, _ivc_value == "YES" ? Color.Lime : Color.Red, GTA.Font.Monospace, true, false, true);

                            var frt = new UIText("Radio Station Name", new Point(39, 95), 0.25f, Color.White, GTA.Font.Monospace, true, false, true);

                            RDN = !string.IsNullOrWhiteSpace(MainScript.ACTIVE_RADIO_STATION) ? IN_GAME_RADIO_NAME[MainScript.ACTIVE_RADIO_STATION] : " ";

                            var frtv = new UIText(RDN, new Point(125, 95), 0.25f, Color.Lime, GTA.Font.Monospace, true, false, true);


                            _osdContainer.Items.Add(frt);
                            _osdContainer.Items.Add(frtv);

                            // As above, an invincible vehicle omits the three proof rows and
                            // leaves the gap between Y 55 and 95.
                            if (_ivc_value != "YES")
                            {
                                var fpt = new UIText("Fireproof", new Point(22, 65), 0.25f, Color.White, GTA.Font.Monospace, true, false, true);

                                _fp_v = Game.Player.Character.CurrentVehicle.IsFireProof ? "YES" : "NO";

                                var fp_v = new UIText(_fp_v, new Point(150, 65), 0.25f, _fp_v == "YES" ? Color.Lime : Color.Red, GTA.Font.Monospace, true, false, true);

                                _osdContainer.Items.Add(fpt);
                                _osdContainer.Items.Add(fp_v);

                                var ept = new UIText("Explosion Proof", new Point(33, 75), 0.25f, Color.White, GTA.Font.Monospace, true, false, true);
                                _ep_v = Game.Player.Character.CurrentVehicle.IsExplosionProof ? "YES" : "NO";

                                var ep_v = new UIText(_ep_v, new Point(150, 75), 0.25f, _ep_v == "YES" ? Color.Lime : Color.Red, GTA.Font.Monospace, true, false, true);


                                _osdContainer.Items.Add(ept);
                                _osdContainer.Items.Add(ep_v);

                                var bbpt = new UIText("BulletProof Body", new Point(35, 85), 0.25f, Color.White, GTA.Font.Monospace, true, false, true);
                                _bpb_v = Game.Player.Character.CurrentVehicle.IsBulletProof ? "YES" : "NO";

                                var bpb_v = new UIText(_bpb_v, new Point(150, 85), 0.25f, _bpb_v == "YES" ? Color.Lime : Color.Red, GTA.Font.Monospace, true, false, true);

                                _osdContainer.Items.Add(bbpt);
                                _osdContainer.Items.Add(bpb_v);

                                var fRt = new UIText("Radio Station Name", new Point(34, 95), 0.25f, Color.White, GTA.Font.Monospace, true, false, true);

                                RDN = !string.IsNullOrWhiteSpace(MainScript.ACTIVE_RADIO_STATION) ? IN_GAME_RADIO_NAME[MainScript.ACTIVE_RADIO_STATION] : " ";

                                var fRtV = new UIText(RDN, new Point(110, 95), 0.25f, Color.Lime, GTA.Font.Monospace, true, false, true);


                                _osdContainer.Items.Add(frt);
                                _osdContainer.Items.Add(frtv);
                            }

                            _osdContainer.Items.Add(title);
                            _osdContainer.Items.Add(txt);
                            _osdContainer.Items.Add(bpt);
                            _osdContainer.Items.Add(bpt_value);
                            _osdContainer.Items.Add(ivc);
                            _osdContainer.Items.Add(ivc_value);


                            _osdContainer.Draw();

                            // Same countdown as the single-avatar branch: the panel hides once it
                            // has passed 609 and 300 drawn ticks have been counted since the last
                            // reset.
                            _removeDetailsPanelCountDown++;

                            if (_posHeight == 609)
                            {
                                _readyToRemove = true;
                            }

                            if (_readyToRemove && _removeDetailsPanelCountDown >= 5 * 60)
                            {
                                _panelHidden = true;
                            }
                        }
                    }
                    else
                    {
                        // Reached in a vehicle that no avatar has saved. Unlike the on-foot case
                        // below, this reset ignores
                        // SHOW_SAVED_VEHICLE_DETAILS_WINDOW_WHEN_ENTERING_SAVED_VEHICLE. Moving
                        // from such a vehicle straight into a saved one therefore slides the panel
                        // in from 651.
                        _panelHidden = false;
                        _posHeight = 651;
                        _removeDetailsPanelCountDown = 0;
                        IN_A_P_V_VEHICLE = false;
                    }
                }
                else
                {
                    // On foot, the setting decides, as in the single-avatar branch. With it on,
                    // the slide and countdown restart for the next saved vehicle. With it off, the
                    // panel stays hidden until it is toggled.
                    if (MainScript.SHOW_SAVED_VEHICLE_DETAILS_WINDOW_WHEN_ENTERING_SAVED_VEHICLE == 1)
                    {
                        _panelHidden = false;
                        _posHeight = 651;
                        _removeDetailsPanelCountDown = 0;
                        IN_A_P_V_VEHICLE = false;
                    }
                    else
                    {
                        _panelHidden = true;
                    }
                }

            }
        }

        /// <summary>
        /// Drawn-tick counter compared against 5 * 60. The KeyUp handler, the Tick handler and the
        /// reset branches set it back to 0.
        /// </summary>
        private int _removeDetailsPanelCountDown;
        /// <summary>
        /// Hold the "YES"/"NO" text last computed for the tyre, invincible, fireproof,
        /// explosion-proof and bulletproof-body rows. Each is overwritten on every drawn tick
        /// before it is used.
        /// </summary>
        private string _bpt_value;
        private string _ivc_value;
        private string _fp_v;
        private string _ep_v;
        private string _bpb_v;
        /// <summary>
        /// Display name of the radio station last written into the panel, or a single space when no
        /// station identifier was set.
        /// </summary>
        private string RDN;
    }
}
