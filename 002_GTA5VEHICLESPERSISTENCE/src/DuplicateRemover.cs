/*
 * Deletes nearby parked vehicles that duplicate a saved vehicle, and marks a reported vehicle
 * position on the map. On each tick, about once a second, it checks one vehicle from a snapshot of
 * stopped, engine-off vehicles near the player, walking the list by index N over several ticks and
 * taking a new snapshot after the last one. A file watcher reads a position from a newly created
 * vh.txt on its own thread and sets a flag. The next tick turns that flag into a flashing route
 * blip.
 */
using GTA;
using GTA.Math;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;

namespace GTA5_VEHICLES_PERSISTENCE
{
    public class DuplicateRemover : Script
    {
        /// <summary>
        /// Public and static; each pass replaces it with a new filtered snapshot.
        /// </summary>
        public static List<GTA.Vehicle> SurroundingVehicles;
        /// <summary>
        /// Index of the snapshot element checked this tick; it goes back to 0 after the last
        /// element.
        /// </summary>
        int N;
        /// <summary>
        /// False makes the next tick take a new snapshot.
        /// </summary>
        bool _coll_loaded;
        GTA.Vehicle VH;
        bool _catch;

        //Lost vehicle validation
        bool _lost_vh_found;
        /// <summary>
        /// Written by the watcher thread and read by the tick when _lost_vh_found is set.
        /// </summary>
        GTA.Math.Vector3 _lost_vh_pos = GTA.Math.Vector3.Zero;
        Blip _lost_vh_blip;

        public DuplicateRemover()
        {
            SurroundingVehicles = new List<GTA.Vehicle>();

            Tick += DuplicateRemover_Tick;
            // Only Created events are handled, so rewriting a vh.txt that already exists raises
            // nothing here.
            FileSystemWatcher _lostVhWatcher = new FileSystemWatcher() { Path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Temp", "Vlocforg"), Filter = "vh.txt" };
            _lostVhWatcher.Created += _lostVhWatcher_Created;
            _lostVhWatcher.EnableRaisingEvents = true;

            // With 1000 ms between ticks, a snapshot of 40 vehicles takes about 40 seconds to
            // walk.
            Interval = 1000;
        }

        private void _lostVhWatcher_Created(object sender, FileSystemEventArgs e)
        {
            // Runs on the watcher's thread, so the pause gives the writer time to finish without
            // stalling the game.
            Thread.Sleep(200);
            try
            {
                if (File.Exists(e.FullPath))
                {
                    string[] _file = File.ReadAllLines(e.FullPath);

                    // The first three lines are x, y and z, read with the current culture's number
                    // format.
                    float _x = float.Parse(_file[0]);
                    float _y = float.Parse(_file[1]);
                    float _z = float.Parse(_file[2]);

                    _lost_vh_pos = new GTA.Math.Vector3(_x, _y, _z);
                    // The tick uses this flag once and then clears it.
                    _lost_vh_found = true;
                }
            }
            catch (Exception ex)
            {
                // A file still held, short or not numbers is logged and dropped: an exception
                // left on the watcher's thread would end the game.
                Logger.Log(ex);
            }
        }

        private void DuplicateRemover_Tick(object sender, EventArgs e)
        {
            if (!MainScript.PAUSE_DUPLICATE_REMOVAL)
            {
                #region check if vh is duplicate, then delete duplicate vh
                // loads surrounding stopped game vehicles with engine off to copy collection
                if (!_coll_loaded)
                {
                    // The radius is 250 units around the player's character.
                    SurroundingVehicles = (World.GetNearbyVehicles(Game.Player.Character, 250f)).Where(v => v.IsStopped && v.EngineRunning == false).ToList();
                    _coll_loaded = true;
                }

                //pick current element of the surrounding collection.
                if (SurroundingVehicles.Count > 0)
                    VH = SurroundingVehicles[N];

                // The groups are tried in the order FRANKLIN, MICHAEL, TREVOR, OTHERS, and the
                // chain stops at the first group that reports a duplicate. A vehicle matching
                // several groups is judged only against the first of them.
                if (SurroundingVehicles.Count > 0 && VH.GetOwnerAvatar() == null) //If surrounding collection vh doesnt belongs to our player avatar
                {
                    GtaVirtualVehicle _matching_gvv = null; //referncve returning out parameter

                    //if duplicate vehicle found for any character
                    if (VH.CheckForDuplicateInGameAvatar(MainScript.SCRIPT_HEART["FRANKLIN"], out _matching_gvv))
                    {
                        // The vehicle is deleted only when no SWITCH_BOX value holds a key with
                        // the matching saved vehicle's ID. Persistence is cleared before Delete.
                        if (_matching_gvv != null)
                            if (!MainScript.SWITCH_BOX.Values.Where(kvp => kvp.Key != null && kvp.Key.ID == _matching_gvv.ID).Select(kvp => kvp.Key).Any())
                            {
                                VH.IsPersistent = false;
                                VH.Delete();
                            }
                    }
                    else if (VH.CheckForDuplicateInGameAvatar(MainScript.SCRIPT_HEART["MICHAEL"], out _matching_gvv))
                    {
                        if (_matching_gvv != null)
                            if (!MainScript.SWITCH_BOX.Values.Where(kvp => kvp.Key != null && kvp.Key.ID == _matching_gvv.ID).Select(kvp => kvp.Key).Any())
                            {
                                VH.IsPersistent = false;
                                VH.Delete();
                            }
                    }
                    else if (VH.CheckForDuplicateInGameAvatar(MainScript.SCRIPT_HEART["TREVOR"], out _matching_gvv))
                    {
                        if (_matching_gvv != null)
                            if (!MainScript.SWITCH_BOX.Values.Where(kvp => kvp.Key != null && kvp.Key.ID == _matching_gvv.ID).Select(kvp => kvp.Key).Any())
                            {
                                VH.IsPersistent = false;
                                VH.Delete();
                            }
                    }
                    else if (VH.CheckForDuplicateInGameAvatar(MainScript.SCRIPT_HEART["OTHERS"], out _matching_gvv))
                    {
                        if (_matching_gvv != null)
                            if (!MainScript.SWITCH_BOX.Values.Where(kvp => kvp.Key != null && kvp.Key.ID == _matching_gvv.ID).Select(kvp => kvp.Key).Any())
                            {
                                VH.IsPersistent = false;
                                VH.Delete();
                            }
                    }
                }

                //traversing surrounding vehicle collection.
                if (N >= SurroundingVehicles.Count - 1)
                {
                    // With 3 vehicles, N goes 0, 1, 2 and resets at 2. With an empty snapshot, 0
                    // >= -1 resets at once and a new snapshot is taken next tick.
                    N = 0;
                    _coll_loaded = false;
                    SurroundingVehicles.Clear();
                }
                else
                    N++;

                #endregion
            }

            //mark relocated vehicle on the map.
            if (_lost_vh_found)
            {
                // Blips are refreshed only when saved vehicles are set to be located.
                if (MainScript.LOCATE_SAVED_VEHICLES)
                    HelperMethodsRep.RefreshBlips();

                // The route blip of the report before goes, so one route shows at a time.
                _lost_vh_blip?.Remove();
                _lost_vh_blip = World.CreateBlip(_lost_vh_pos);
                // A flashing yellow waypoint with a GPS route leads to the reported position.
                _lost_vh_blip.Sprite = BlipSprite.Waypoint;
                _lost_vh_blip.Color = BlipColor.Yellow;
                _lost_vh_blip.IsFlashing = true;
                _lost_vh_blip.ShowRoute = true;
                // Cleared so each report creates its blip only once.
                _lost_vh_found = false;
            }
        }
    }
}
