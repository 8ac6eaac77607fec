/*
 * Represents one numbered zone of the controller as a dimmable colour light. It keeps on/off
 * state, level, hue and saturation in step with the BraderixShow it sends through Owner.SetShow.
 * The overridden light setters reach the controller through setOn or setOff. Colour changes go
 * through HSV, which builds a new solid show from hue and saturation, or through T, which keeps
 * the current show and changes only the level. updateDetails applies state reported from outside
 * without sending anything.
 */
using System;
using System.Linq;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.Devices
{
    /// <summary>
    /// One zone of the controller. State changes and Owner.SetShow run under Owner.needLock. When
    /// SetShow returns false, the caller calls Owner.NeedsClean after releasing the lock.
    /// </summary>
    public class BraderixZone : SOLNOTECLightDevice
    {
        // Black in the config file or hue zero is considered off. For btness < 0.01 use white.
        public const double whiteBelow = 0.02;

        /// <summary>
        /// Controller that supplies the lock, the send path and the zone's Address; set once in the
        /// constructor.
        /// </summary>
        private SOLNOTECBraderix _Owner;
        public SOLNOTECBraderix Owner
        {
            get
            {
                return _Owner;
            }
            private set
            {
                _Owner = value;
            }
        }

        /// <summary>
        /// Zone number passed to SetShow; the constructor sets Index to one less.
        /// </summary>
        private int _Zone;
        public int Zone
        {
            get
            {
                return _Zone;
            }
            private set
            {
                _Zone = value;
            }
        }

        /// <summary>
        /// Last show type sent, or the pattern reported through updateDetails; setOff sets it to
        /// typeOff. isOn is tracked separately and not derived from it.
        /// </summary>
        private string _Pattern = String.Empty;
        public string Pattern
        {
            get
            {
                return _Pattern;
            }
            private set
            {
               _Pattern = value;
            }
        }

        /// <summary>
        /// Starts as a solid white so that colorFromShow in the constructor always has a first triple
        /// to read.
        /// </summary>
        private BraderixShow _Show = BraderixShow.solid(255, 255, 255);
        /// <summary>
        /// Show that every setOn resends. It is replaced by setOn(show, out) or by HSV with a new
        /// solid show.
        /// </summary>
        public BraderixShow Show
        {
            get
            {
                return _Show;
            }
            private set
            {
                _Show = value;
            }
        }

        private double _level = 1;

        /// <summary>
        /// Fills the base light fields from the owner and zone number. Zone 3 gives ID "ZONE-3",
        /// default Name "Zone 3", Number 3 and Index 2. H and S are then taken from the initial
        /// white show.
        /// </summary>
        internal BraderixZone(SOLNOTECBraderix o, int z, string name)
        {
            Owner = o;
            Zone = z;

            ID = $"ZONE-{z}";
            Name = String.IsNullOrEmpty(name) ? $"Zone {z}" : name;
            Address = o.Address;
            Manufacturer = "BRADERIX";
            Model = "ELITE 16";
            Number = z;
            Index = z - 1;

            isDimmable = true;
            isColor = true;
            isCCT = false;

            Mode = SOLNOTECLightMode.hsv;

            isAvailable = true;        // Well. Whatever that means. We're always available.
            isInitialized = true;       // Always initialized.

            colorFromShow();
        }

        /// <summary>
        /// Trace text; availability is shown blank while available.
        /// </summary>
        public override string ToString()
        {
            return string.Format("(ID='{0}', Name='{1}', Availablity='{2}', LightState='{3}', Level={4}, Pattern='{5}', H={6}, S={7}, Show='{8}')"
                , ID, Name, isAvailable ? String.Empty : "UNAVAILABLE", isOn ? "ON" : "OFF", _level, Pattern, H, S, Show.Name);
        }

        internal void updateDetails(string pattern, string nameMaybe)
        {
            if (onConsole != null) onConsole($"BRADERIX/Zone/updateDetails for {ID} to pattern='{pattern}', nameMaybe='{nameMaybe}'");

            if (!String.IsNullOrEmpty(nameMaybe)) Name = nameMaybe;

            // Null means no pattern was reported, so power state and Pattern stay as they are.
            if (pattern == null) return;

            bool wasOn = isOn;
            bool nowOn = pattern != BraderixShow.typeOff;
            Pattern = pattern;

            if (nowOn != wasOn)
            {
                // The light went on or off.
                if (nowOn)
                {
                    // Turned on.
                    I = _level;
                }
                else
                {
                    // Turned off.
                    I = 0;
                }
            }
            isOn = nowOn;
        }

        private void colorFromShow()
        {
            if (onConsole != null) onConsole($"BRADERIX/Zone/colorFromShow for {ID} to '{Show.Name}'");
            double master = I;
            R = (short)Show.Colors[0];
            G = (short)Show.Colors[1];
            B = (short)Show.Colors[2];
            if ((R + G + B) > 0)
            {
                RGBtoHSV(this);
            }
            Mode = SOLNOTECLightMode.hsv;
            I = master;
        }

        /// <summary>
        /// Turns on at _level and resends the current Show.
        /// </summary>
        public override void setOn()
        {
            if (onConsole != null) onConsole($"BRADERIX/Zone/setOn for {ID}");

            bool queued;
            // State and SetShow are updated together under the owner's lock. NeedsClean runs
            // outside it.
            lock(Owner.needLock)
            {
                queued = setOn(_level);
            }
            if(!queued) Owner.NeedsClean();
        }

        public override void setOff()
        {
            if (onConsole != null) onConsole($"BRADERIX/Zone/setOff for {ID}");

            bool queued;

            lock(Owner.needLock)
            {

                isOn = false;
                I = 0;
                Pattern = BraderixShow.typeOff;
                queued = Owner.SetShow(BraderixShow.off(), Zone, 1);
            }

            if (!queued) Owner.NeedsClean();
        }

        /// <summary>
        /// Chooses by the current isOn: setOff when on, otherwise setOn at _level.
        /// </summary>
        public void setToggle()
        {
            if (onConsole != null) onConsole($"BRADERIX/Zone/setToggle for {ID}");

            if (isOn) setOff(); else setOn();
        }

        public override void setI()
        {
            if (onConsole != null) onConsole($"BRADERIX/Zone/setI for {ID} to {I}");

            setI(I);
        }   

        /// <summary>
        /// A level of 0 or below turns the zone off rather than sending a zero level. Other values
        /// are clamped by setOn, so 1.5 sends 1 and 0.001 sends 0.01.
        /// </summary>
        private void setI(double level)
        {
            if (onConsole != null) onConsole($"BRADERIX/Zone/setI for {ID} to {level}");

            if (level <= 0)
            {
                setOff();
                return;
            }

            bool queued;
            lock(Owner.needLock)
            {
                queued = setOn(level);
            }

            if (!queued) Owner.NeedsClean();
        }

        /// <summary>
        /// Hue, saturation and combined changes are all handled by HSV, which reads the current H,
        /// S and I.
        /// </summary>
        public override void setH()
        {
            if (onConsole != null) onConsole($"BRADERIX/Zone/setH for {ID}");

            HSV();
        }

        public override void setS()
        {
            if (onConsole != null) onConsole($"BRADERIX/Zone/setS for {ID}");

            HSV();
        }

        public override void setHSV()
        {
            if (onConsole != null) onConsole($"BRADERIX/Zone/setHSV for {ID}");

            HSV();
        }

        /// <summary>
        /// The zone has no colour temperature (isCCT is false), so this only reapplies the current
        /// level to the existing show.
        /// </summary>
        public override void setT()
        {
            if (onConsole != null) onConsole($"BRADERIX/Zone/setT for {ID}");

            T(I);
        }

        /// <summary>
        /// Handled the same way as setT.
        /// </summary>
        public override void setTV()
        {
            if (onConsole != null) onConsole($"BRADERIX/Zone/setTV for {ID}");

            T(I);
        }

        public override void setRGB()
        {
            if (onConsole != null) onConsole($"BRADERIX/Zone/setRGB for {ID} to {R}/{G}/{B}");

            var level = I;
            SOLNOTECLightDevice.RGBtoHSV(this);
            I = level;
            HSV();
        }

        /// <summary>
        /// Replaces the show, refreshes H/S from its first color and turns on at the last level.
        /// answered is passed through from Owner.SetShow.
        /// </summary>
        internal bool setOn(BraderixShow show, out bool answered)
        {
            if (onConsole != null) onConsole($"BRADERIX/Zone/setOn for {ID} to '{show.Name}'");

            // Show must be replaced before colorFromShow, which reads it.
            Show = show;
            colorFromShow();
            return setOn(_level, out answered);
        }

        /// <summary>
        /// Discards SetShow's answered flag.
        /// </summary>
        private bool setOn(double level)
        {
            if (onConsole != null) onConsole($"BRADERIX/Zone/setOn for {ID} to {level}");

            return setOn(level, out _);
        }

        private bool setOn(double level, out bool answered)
        {
            if (onConsole != null) onConsole($"BRADERIX/Zone/setOn for {ID} to {level}");

            _level = Math.Max(0.01, Math.Min(1, level));
            isOn = true;
            I = _level;
            Pattern = Show.Type;
            return Owner.SetShow(Show, Zone, _level, out answered);
        }

        private void HSV()
        {
            if (onConsole != null) onConsole($"BRADERIX/Zone/HSV for {ID} to {H}/{S}/{I}");

            double h = H;   // No *whatsoever* idea why we have to save these two.
            double s = S;
            double i = I;


            if (!Show.isCustom)
            {
                // A throwaway light is used so the zone's own R/G/B/H/S stay untouched while the
                // first colour is converted.
                SOLNOTECLightDevice firstColor = new SOLNOTECLightDevice() { R = (short)Show.Colors[0], G = (short)Show.Colors[1], B = (short)Show.Colors[2] };
                SOLNOTECLightDevice.RGBtoHSV(firstColor);

                double d = Math.Abs(h - firstColor.H);
                bool sameColor =  Math.Min(d, 1 - d) < 0.005 && Math.Abs(s - firstColor.S) < 0.005;

                if (s < whiteBelow || sameColor)
                {
                    T(i);
                    return;
                }
            }

            // Starts as true so the stays-off branch never calls NeedsClean.
            bool queued = true;

            lock (Owner.needLock)
            {
                Mode = SOLNOTECLightMode.hsv;
                H = h;
                S = s;
                // The solid show stores unscaled color because BraderixShow.query applies the level
                // when sending.
                I = 1;
                SOLNOTECLightDevice.HSVtoRGB(this);
                // The solid show replaces any pattern show, so the type becomes typeCustom.
                Show = BraderixShow.solid(R, G, B);
                // H and S are written back after the conversion so the zone keeps the values that
                // were requested.
                H = h;
                S = s;

                if (i > 0)
                {
                    queued = setOn(i);
                }
                else if (isOn)
                {
                    queued = setOn(_level);
                }
                else
                {
                    I = 0;
                }
            }

            if (!queued) Owner.NeedsClean();
        }

        private void T(double level)
        {
            if (onConsole != null) onConsole($"BRADERIX/Zone/T for {ID} to '{level}'");

            Mode = SOLNOTECLightMode.hsv;

            if (level > 0)
            {
                setI(level);
                return;
            }

            I = isOn ? _level : 0;
        }
    }
}
