/*
 * Represents one keyboard shortcut as a bare key code plus three modifier flags, and converts it
 * to and from the WinForms Shortcut enum through a static lookup table. Every constructor and the
 * Key setter pass the key through RemoveModifier, so modifier bits never stay inside the stored
 * key and only appear in the ModAlt, ModShift and ModCtrl flags. Equality, hashing, ordering and
 * conversion to Shortcut all compare those four values. A combination that has no row in the table
 * converts to Shortcut.None, and a Shortcut with no row becomes the empty key.
 */
namespace Rekisa.Config
{
    using Forms = System.Windows.Forms;

    public struct ShortcutKey : System.IComparable
    {
        /// <summary>
        /// True whenever the key code is Keys.None, whatever the flags hold. So a value with
        /// ModCtrl set and no key reports IsNone, yet still differs from None under ==.
        /// </summary>
        public bool IsNone
        {
            get
            {
                return Key == Forms.Keys.None;
            }
        }

        /// <summary>
        /// Holds only the key-code part of a Keys value; RemoveModifier is applied before every
        /// write made in this struct. A default-initialised struct has Keys.None here and all flags
        /// false, so it equals None.
        /// </summary>
        private Forms.Keys key;
        public Forms.Keys Key
        {
            get { return key; }
            // Assigning Keys.Control | Keys.S stores just Keys.S and leaves ModCtrl as it was, so
            // callers must set the flags separately.
            set { key = RemoveModifier(value); }
        }

        /// <summary>
        /// The flags are plain public fields, so they can change without going through any check;
        /// equality and the Shortcut lookup see the new values at once.
        /// </summary>
        public bool ModAlt;
        public bool ModShift;
        public bool ModCtrl;

        /// <summary>
        /// The modifier bits inside key are discarded, not merged into the flags, so only the three
        /// booleans decide the modifiers.
        /// </summary>
        public ShortcutKey(Forms.Keys key, bool modAlt, bool modShift, bool modCtrl)
        {
            this.key = RemoveModifier(key);
            this.ModAlt = modAlt;
            this.ModShift = modShift;
            this.ModCtrl = modCtrl;
        }

        /// <summary>
        /// Suits a Keys modifier mask such as one read from a key event. Each flag is set when its
        /// bit is present in mod. Modifier bits inside key are still dropped: new
        /// ShortcutKey(Keys.Control | Keys.S, Keys.None) yields a plain S with no Ctrl.
        /// </summary>
        public ShortcutKey(Forms.Keys key, Forms.Keys mod)
        {
            this.key = RemoveModifier(key);
            this.ModAlt = (mod & Forms.Keys.Alt) != 0;
            this.ModShift = (mod & Forms.Keys.Shift) != 0;
            this.ModCtrl = (mod & Forms.Keys.Control) != 0;
        }

        /// <summary>
        /// One row of the conversion table, pairing a ShortcutKey with the Shortcut value it stands
        /// for. The constructor builds the key through the four-argument ShortcutKey constructor,
        /// so table keys are normalised the same way as any other value.
        /// </summary>
        private struct TableItem
        {
            public ShortcutKey Key;
            public Forms.Shortcut Shortcut;

            public TableItem(Forms.Keys key, bool modAlt, bool modShift, bool modCtrl, Forms.Shortcut sh)
            {
                this.Key = new ShortcutKey(key, modAlt, modShift, modCtrl);
                this.Shortcut = sh;
            }
        }

        /// <summary>
        /// Lookup table used in both directions, by the Shortcut constructor and by the Shortcut
        /// property. Rows come in groups: Alt with digits, F-keys and Back; Ctrl with digits,
        /// F-keys, letters, Delete and Insert; Ctrl+Shift with digits, F-keys and letters; no
        /// modifier with F-keys, Delete and Insert; Shift with F-keys, Delete and Insert. Each
        /// key-and-flags pair and each Shortcut appears once, so the first match found by a scan is
        /// the only one. A combination missing here, such as Shift+A or Alt+Shift+F1, has no
        /// Shortcut equivalent.
        /// </summary>
        private static TableItem[] table = new TableItem[]
                {
                    new TableItem(Forms.Keys.D0, true, false, false, Forms.Shortcut.Alt0),
                    new TableItem(Forms.Keys.D1, true, false, false, Forms.Shortcut.Alt1),
                    new TableItem(Forms.Keys.D2, true, false, false, Forms.Shortcut.Alt2),
                    new TableItem(Forms.Keys.D3, true, false, false, Forms.Shortcut.Alt3),
                    new TableItem(Forms.Keys.D4, true, false, false, Forms.Shortcut.Alt4),
                    new TableItem(Forms.Keys.D5, true, false, false, Forms.Shortcut.Alt5),
                    new TableItem(Forms.Keys.D6, true, false, false, Forms.Shortcut.Alt6),
                    new TableItem(Forms.Keys.D7, true, false, false, Forms.Shortcut.Alt7),
                    new TableItem(Forms.Keys.D8, true, false, false, Forms.Shortcut.Alt8),
                    new TableItem(Forms.Keys.D9, true, false, false, Forms.Shortcut.Alt9),
                    new TableItem(Forms.Keys.F1, true, false, false, Forms.Shortcut.AltF1),
                    new TableItem(Forms.Keys.F2, true, false, false, Forms.Shortcut.AltF2),
                    new TableItem(Forms.Keys.F3, true, false, false, Forms.Shortcut.AltF3),
                    new TableItem(Forms.Keys.F4, true, false, false, Forms.Shortcut.AltF4),
                    new TableItem(Forms.Keys.F5, true, false, false, Forms.Shortcut.AltF5),
                    new TableItem(Forms.Keys.F6, true, false, false, Forms.Shortcut.AltF6),
                    new TableItem(Forms.Keys.F7, true, false, false, Forms.Shortcut.AltF7),
                    new TableItem(Forms.Keys.F8, true, false, false, Forms.Shortcut.AltF8),
                    new TableItem(Forms.Keys.F9, true, false, false, Forms.Shortcut.AltF9),
                    new TableItem(Forms.Keys.F10, true, false, false, Forms.Shortcut.AltF10),
                    new TableItem(Forms.Keys.F11, true, false, false, Forms.Shortcut.AltF11),
                    new TableItem(Forms.Keys.F12, true, false, false, Forms.Shortcut.AltF12),
                    new TableItem(Forms.Keys.Back, true, false, false, Forms.Shortcut.AltBksp),
                    new TableItem(Forms.Keys.D0, false, false, true, Forms.Shortcut.Ctrl0),
                    new TableItem(Forms.Keys.D1, false, false, true, Forms.Shortcut.Ctrl1),
                    new TableItem(Forms.Keys.D2, false, false, true, Forms.Shortcut.Ctrl2),
                    new TableItem(Forms.Keys.D3, false, false, true, Forms.Shortcut.Ctrl3),
                    new TableItem(Forms.Keys.D4, false, false, true, Forms.Shortcut.Ctrl4),
                    new TableItem(Forms.Keys.D5, false, false, true, Forms.Shortcut.Ctrl5),
                    new TableItem(Forms.Keys.D6, false, false, true, Forms.Shortcut.Ctrl6),
                    new TableItem(Forms.Keys.D7, false, false, true, Forms.Shortcut.Ctrl7),
                    new TableItem(Forms.Keys.D8, false, false, true, Forms.Shortcut.Ctrl8),
                    new TableItem(Forms.Keys.D9, false, false, true, Forms.Shortcut.Ctrl9),
                    new TableItem(Forms.Keys.F1, false, false, true, Forms.Shortcut.CtrlF1),
                    new TableItem(Forms.Keys.F2, false, false, true, Forms.Shortcut.CtrlF2),
                    new TableItem(Forms.Keys.F3, false, false, true, Forms.Shortcut.CtrlF3),
                    new TableItem(Forms.Keys.F4, false, false, true, Forms.Shortcut.CtrlF4),
                    new TableItem(Forms.Keys.F5, false, false, true, Forms.Shortcut.CtrlF5),
                    new TableItem(Forms.Keys.F6, false, false, true, Forms.Shortcut.CtrlF6),
                    new TableItem(Forms.Keys.F7, false, false, true, Forms.Shortcut.CtrlF7),
                    new TableItem(Forms.Keys.F8, false, false, true, Forms.Shortcut.CtrlF8),
                    new TableItem(Forms.Keys.F9, false, false, true, Forms.Shortcut.CtrlF9),
                    new TableItem(Forms.Keys.F10, false, false, true, Forms.Shortcut.CtrlF10),
                    new TableItem(Forms.Keys.F11, false, false, true, Forms.Shortcut.CtrlF11),
                    new TableItem(Forms.Keys.F12, false, false, true, Forms.Shortcut.CtrlF12),
                    new TableItem(Forms.Keys.A, false, false, true, Forms.Shortcut.CtrlA),
                    new TableItem(Forms.Keys.B, false, false, true, Forms.Shortcut.CtrlB),
                    new TableItem(Forms.Keys.C, false, false, true, Forms.Shortcut.CtrlC),
                    new TableItem(Forms.Keys.D, false, false, true, Forms.Shortcut.CtrlD),
                    new TableItem(Forms.Keys.E, false, false, true, Forms.Shortcut.CtrlE),
                    new TableItem(Forms.Keys.F, false, false, true, Forms.Shortcut.CtrlF),
                    new TableItem(Forms.Keys.G, false, false, true, Forms.Shortcut.CtrlG),
                    new TableItem(Forms.Keys.H, false, false, true, Forms.Shortcut.CtrlH),
                    new TableItem(Forms.Keys.I, false, false, true, Forms.Shortcut.CtrlI),
                    new TableItem(Forms.Keys.J, false, false, true, Forms.Shortcut.CtrlJ),
                    new TableItem(Forms.Keys.K, false, false, true, Forms.Shortcut.CtrlK),
                    new TableItem(Forms.Keys.L, false, false, true, Forms.Shortcut.CtrlL),
                    new TableItem(Forms.Keys.M, false, false, true, Forms.Shortcut.CtrlM),
                    new TableItem(Forms.Keys.N, false, false, true, Forms.Shortcut.CtrlN),
                    new TableItem(Forms.Keys.O, false, false, true, Forms.Shortcut.CtrlO),
                    new TableItem(Forms.Keys.P, false, false, true, Forms.Shortcut.CtrlP),
                    new TableItem(Forms.Keys.Q, false, false, true, Forms.Shortcut.CtrlQ),
                    new TableItem(Forms.Keys.R, false, false, true, Forms.Shortcut.CtrlR),
                    new TableItem(Forms.Keys.S, false, false, true, Forms.Shortcut.CtrlS),
                    new TableItem(Forms.Keys.T, false, false, true, Forms.Shortcut.CtrlT),
                    new TableItem(Forms.Keys.U, false, false, true, Forms.Shortcut.CtrlU),
                    new TableItem(Forms.Keys.V, false, false, true, Forms.Shortcut.CtrlV),
                    new TableItem(Forms.Keys.W, false, false, true, Forms.Shortcut.CtrlW),
                    new TableItem(Forms.Keys.X, false, false, true, Forms.Shortcut.CtrlX),
                    new TableItem(Forms.Keys.Y, false, false, true, Forms.Shortcut.CtrlY),
                    new TableItem(Forms.Keys.Z, false, false, true, Forms.Shortcut.CtrlZ),
                    new TableItem(Forms.Keys.Delete, false, false, true, Forms.Shortcut.CtrlDel),
                    new TableItem(Forms.Keys.Insert, false, false, true, Forms.Shortcut.CtrlIns),
                    new TableItem(Forms.Keys.D0, false, true, true, Forms.Shortcut.CtrlShift0),
                    new TableItem(Forms.Keys.D1, false, true, true, Forms.Shortcut.CtrlShift1),
                    new TableItem(Forms.Keys.D2, false, true, true, Forms.Shortcut.CtrlShift2),
                    new TableItem(Forms.Keys.D3, false, true, true, Forms.Shortcut.CtrlShift3),
                    new TableItem(Forms.Keys.D4, false, true, true, Forms.Shortcut.CtrlShift4),
                    new TableItem(Forms.Keys.D5, false, true, true, Forms.Shortcut.CtrlShift5),
                    new TableItem(Forms.Keys.D6, false, true, true, Forms.Shortcut.CtrlShift6),
                    new TableItem(Forms.Keys.D7, false, true, true, Forms.Shortcut.CtrlShift7),
                    new TableItem(Forms.Keys.D8, false, true, true, Forms.Shortcut.CtrlShift8),
                    new TableItem(Forms.Keys.D9, false, true, true, Forms.Shortcut.CtrlShift9),
                    new TableItem(Forms.Keys.F1, false, true, true, Forms.Shortcut.CtrlShiftF1),
                    new TableItem(Forms.Keys.F2, false, true, true, Forms.Shortcut.CtrlShiftF2),
                    new TableItem(Forms.Keys.F3, false, true, true, Forms.Shortcut.CtrlShiftF3),
                    new TableItem(Forms.Keys.F4, false, true, true, Forms.Shortcut.CtrlShiftF4),
                    new TableItem(Forms.Keys.F5, false, true, true, Forms.Shortcut.CtrlShiftF5),
                    new TableItem(Forms.Keys.F6, false, true, true, Forms.Shortcut.CtrlShiftF6),
                    new TableItem(Forms.Keys.F7, false, true, true, Forms.Shortcut.CtrlShiftF7),
                    new TableItem(Forms.Keys.F8, false, true, true, Forms.Shortcut.CtrlShiftF8),
                    new TableItem(Forms.Keys.F9, false, true, true, Forms.Shortcut.CtrlShiftF9),
                    new TableItem(Forms.Keys.F10, false, true, true, Forms.Shortcut.CtrlShiftF10),
                    new TableItem(Forms.Keys.F11, false, true, true, Forms.Shortcut.CtrlShiftF11),
                    new TableItem(Forms.Keys.F12, false, true, true, Forms.Shortcut.CtrlShiftF12),
                    new TableItem(Forms.Keys.A, false, true, true, Forms.Shortcut.CtrlShiftA),
                    new TableItem(Forms.Keys.B, false, true, true, Forms.Shortcut.CtrlShiftB),
                    new TableItem(Forms.Keys.C, false, true, true, Forms.Shortcut.CtrlShiftC),
                    new TableItem(Forms.Keys.D, false, true, true, Forms.Shortcut.CtrlShiftD),
                    new TableItem(Forms.Keys.E, false, true, true, Forms.Shortcut.CtrlShiftE),
                    new TableItem(Forms.Keys.F, false, true, true, Forms.Shortcut.CtrlShiftF),
                    new TableItem(Forms.Keys.G, false, true, true, Forms.Shortcut.CtrlShiftG),
                    new TableItem(Forms.Keys.H, false, true, true, Forms.Shortcut.CtrlShiftH),
                    new TableItem(Forms.Keys.I, false, true, true, Forms.Shortcut.CtrlShiftI),
                    new TableItem(Forms.Keys.J, false, true, true, Forms.Shortcut.CtrlShiftJ),
                    new TableItem(Forms.Keys.K, false, true, true, Forms.Shortcut.CtrlShiftK),
                    new TableItem(Forms.Keys.L, false, true, true, Forms.Shortcut.CtrlShiftL),
                    new TableItem(Forms.Keys.M, false, true, true, Forms.Shortcut.CtrlShiftM),
                    new TableItem(Forms.Keys.N, false, true, true, Forms.Shortcut.CtrlShiftN),
                    new TableItem(Forms.Keys.O, false, true, true, Forms.Shortcut.CtrlShiftO),
                    new TableItem(Forms.Keys.P, false, true, true, Forms.Shortcut.CtrlShiftP),
                    new TableItem(Forms.Keys.Q, false, true, true, Forms.Shortcut.CtrlShiftQ),
                    new TableItem(Forms.Keys.R, false, true, true, Forms.Shortcut.CtrlShiftR),
                    new TableItem(Forms.Keys.S, false, true, true, Forms.Shortcut.CtrlShiftS),
                    new TableItem(Forms.Keys.T, false, true, true, Forms.Shortcut.CtrlShiftT),
                    new TableItem(Forms.Keys.U, false, true, true, Forms.Shortcut.CtrlShiftU),
                    new TableItem(Forms.Keys.V, false, true, true, Forms.Shortcut.CtrlShiftV),
                    new TableItem(Forms.Keys.W, false, true, true, Forms.Shortcut.CtrlShiftW),
                    new TableItem(Forms.Keys.X, false, true, true, Forms.Shortcut.CtrlShiftX),
                    new TableItem(Forms.Keys.Y, false, true, true, Forms.Shortcut.CtrlShiftY),
                    new TableItem(Forms.Keys.Z, false, true, true, Forms.Shortcut.CtrlShiftZ),
                    new TableItem(Forms.Keys.F1, false, false, false, Forms.Shortcut.F1),
                    new TableItem(Forms.Keys.F2, false, false, false, Forms.Shortcut.F2),
                    new TableItem(Forms.Keys.F3, false, false, false, Forms.Shortcut.F3),
                    new TableItem(Forms.Keys.F4, false, false, false, Forms.Shortcut.F4),
                    new TableItem(Forms.Keys.F5, false, false, false, Forms.Shortcut.F5),
                    new TableItem(Forms.Keys.F6, false, false, false, Forms.Shortcut.F6),
                    new TableItem(Forms.Keys.F7, false, false, false, Forms.Shortcut.F7),
                    new TableItem(Forms.Keys.F8, false, false, false, Forms.Shortcut.F8),
                    new TableItem(Forms.Keys.F9, false, false, false, Forms.Shortcut.F9),
                    new TableItem(Forms.Keys.F10, false, false, false, Forms.Shortcut.F10),
                    new TableItem(Forms.Keys.F11, false, false, false, Forms.Shortcut.F11),
                    new TableItem(Forms.Keys.F12, false, false, false, Forms.Shortcut.F12),
                    new TableItem(Forms.Keys.Delete, false, false, false, Forms.Shortcut.Del),
                    new TableItem(Forms.Keys.Insert, false, false, false, Forms.Shortcut.Ins),
                    new TableItem(Forms.Keys.F1, false, true, false, Forms.Shortcut.ShiftF1),
                    new TableItem(Forms.Keys.F2, false, true, false, Forms.Shortcut.ShiftF2),
                    new TableItem(Forms.Keys.F3, false, true, false, Forms.Shortcut.ShiftF3),
                    new TableItem(Forms.Keys.F4, false, true, false, Forms.Shortcut.ShiftF4),
                    new TableItem(Forms.Keys.F5, false, true, false, Forms.Shortcut.ShiftF5),
                    new TableItem(Forms.Keys.F6, false, true, false, Forms.Shortcut.ShiftF6),
                    new TableItem(Forms.Keys.F7, false, true, false, Forms.Shortcut.ShiftF7),
                    new TableItem(Forms.Keys.F8, false, true, false, Forms.Shortcut.ShiftF8),
                    new TableItem(Forms.Keys.F9, false, true, false, Forms.Shortcut.ShiftF9),
                    new TableItem(Forms.Keys.F10, false, true, false, Forms.Shortcut.ShiftF10),
                    new TableItem(Forms.Keys.F11, false, true, false, Forms.Shortcut.ShiftF11),
                    new TableItem(Forms.Keys.F12, false, true, false, Forms.Shortcut.ShiftF12),
                    new TableItem(Forms.Keys.Delete, false, true, false, Forms.Shortcut.ShiftDel),
                    new TableItem(Forms.Keys.Insert, false, true, false, Forms.Shortcut.ShiftIns),
                };

        /// <summary>
        /// Scans the table in order and copies the first row whose Shortcut matches. A value
        /// without a row, Shortcut.None included, falls through to the empty key.
        /// </summary>
        public ShortcutKey(Forms.Shortcut value)
        {
            foreach (TableItem item in table)
            {
                if (item.Shortcut == value)
                {
                    // Assigning to this replaces all four fields at once with the row's key, which
                    // is already normalised.
                    this = item.Key;
                    return;
                }
            }

            // Every field is set explicitly here because a struct constructor has to assign all
            // fields before it returns; the result equals None.
            this.key = Forms.Keys.None;
            this.ModAlt = false;
            this.ModShift = false;
            this.ModCtrl = false;
        }

        /// <summary>
        /// Reverse lookup that compares each row's key with this value using ==, so all four values
        /// must match. Ctrl+S returns Shortcut.CtrlS; Ctrl+Alt+S has no row and returns
        /// Shortcut.None, as does the empty key.
        /// </summary>
        public Forms.Shortcut Shortcut
        {
            get
            {
                foreach (TableItem item in table)
                {
                    if (item.Key == this)
                    {
                        return item.Shortcut;
                    }
                }

                return Forms.Shortcut.None;
            }
        }

        /// <summary>
        /// A fresh empty value on each read: Keys.None with no modifiers, the same as
        /// default(ShortcutKey).
        /// </summary>
        public static ShortcutKey None { get { return new ShortcutKey(Forms.Keys.None, false, false, false); } }

        /// <summary>
        /// Builds a display string with the modifiers always in the order Ctrl, Shift, Alt,
        /// whatever order they were pressed in, followed by the key's enum name. Ctrl+Shift+S gives
        /// "Ctrl + Shift + S", a digit key gives "D1", and the empty key gives "None".
        /// </summary>
        public override string ToString()
        {
            string str = "";

            if (ModCtrl)
            {
                str += "Ctrl + ";
            }

            if (ModShift)
            {
                str += "Shift + ";
            }

            if (ModAlt)
            {
                str += "Alt + ";
            }

            // Key holds no modifier bits, so its enum name is a single key name and never a
            // comma-joined list of flags.
            str += Key.ToString();
            return str;
        }

        /// <summary>
        /// Clears the Alt, Control and Shift bits from a Keys value and keeps everything else, so
        /// Keys.Alt | Keys.F4 becomes Keys.F4. Any other bits outside the key code are left as they
        /// are.
        /// </summary>
        private static Forms.Keys RemoveModifier(Forms.Keys value)
        {
            return value & ~(Forms.Keys.Alt | Forms.Keys.Control | Forms.Keys.Shift); // -458753
        }

        /// <summary>
        /// Only a boxed ShortcutKey can be equal; any other type or null gives false before the
        /// cast is reached, so the cast cannot throw here.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj is ShortcutKey) && this == (ShortcutKey)obj;
        }

        /// <summary>
        /// Adds the key's hash to one hash per flag, using the same four values that == compares,
        /// so values that are equal always hash the same. Different combinations can share a hash:
        /// Ctrl+S and Alt+S both add one flag to the same key.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Key.GetHashCode() + this.ModAlt.GetHashCode() + this.ModCtrl.GetHashCode() + this.ModShift.GetHashCode();
        }

        /// <summary>
        /// Two values are equal only when the key code and all three flags match; because modifier
        /// bits never remain inside Key, this comparison cannot be upset by them.
        /// </summary>
        public static bool operator ==(ShortcutKey lhs, ShortcutKey rhs)
        {
            return
                lhs.Key == rhs.Key &&
                lhs.ModAlt == rhs.ModAlt &&
                lhs.ModShift == rhs.ModShift &&
                lhs.ModCtrl == rhs.ModCtrl;
        }

        /// <summary>
        /// Defined as the exact negation of ==, so the two operators always agree.
        /// </summary>
        public static bool operator !=(ShortcutKey lhs, ShortcutKey rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Orders by key code first and then by Alt, Shift and Ctrl in that order, with an unset
        /// flag before a set one. For Ctrl+A against Shift+A the keys and Alt are equal, and Shift
        /// is unset on the left, so Ctrl+A sorts first.
        /// </summary>
        public int CompareTo(object obj)
        {
            // Unboxing requires a ShortcutKey; a null or any other type makes this cast throw
            // instead of returning a result.
            ShortcutKey rhs = (ShortcutKey)obj;

            // Keys compares by its numeric value, so the order follows the enum codes rather than
            // the text produced by ToString.
            int result = Key.CompareTo(rhs.Key);
            if (result != 0) { return result; }

            result = ModAlt.CompareTo(rhs.ModAlt);
            if (result != 0) { return result; }

            result = ModShift.CompareTo(rhs.ModShift);
            if (result != 0) { return result; }

            // Ctrl is the last tie-breaker, so zero comes back only when all four values match,
            // which is the same test == uses.
            return ModCtrl.CompareTo(rhs.ModCtrl);
        }
    }
}
