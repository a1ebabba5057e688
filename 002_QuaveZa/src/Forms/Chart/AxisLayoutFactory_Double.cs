/*
 * Builds axis scale marks for double-valued charts from a table of spacing levels, at 1 and 5
 * times each power of ten. SetViewFormat rebuilds that table and the digit counts. GetMarks steps
 * through a range at one level's spacing and asks GetLevel and GetName for each mark's level and
 * label.
 */
using System;
using System.Collections.Generic;
using QuaveZa.Drawing;

namespace QuaveZa.Forms.Chart
{
    /// <summary>
    /// 軸レイアウト情報を <see cref="Double"/> を扱う <see cref="ChartControl"/> 向けに作成します。
    /// </summary>
    public class AxisLayoutFactory_Double : AxisLayoutFactoryBase
    {
        private int maxFigure;
        private int decimalFigure;
        private ScaleMarkLevel[] levels;



        public AxisLayoutFactory_Double()
        {
            SetViewFormat( 4, 0 );
        }



        public void SetViewFormat( int maxFigure, int decimalFigure )
        {
            if( maxFigure < 0 || 32 < maxFigure ) throw new ArgumentOutOfRangeException( "maxFigure" );
            if( decimalFigure < 0 || 32 < decimalFigure ) throw new ArgumentOutOfRangeException( "decimalFigure" );

            var l = new List<ScaleMarkLevel>();
            // Each power of ten from 10^-decimalFigure to 10^maxFigure gives two levels, so (4, 0)
            // yields 1, 5, 10, 50 … 10000, 50000, ten levels in all, and level index / 2 is the
            // power's offset.
            for( int i = -decimalFigure; i <= maxFigure; i++ )
            {
                float v = (float)Math.Pow( 10, i );
                l.Add( new ScaleMarkLevel( v, i ) );
                l.Add( new ScaleMarkLevel( v * 5, i ) );
            }
            levels = l.ToArray();
            this.maxFigure = maxFigure;
            this.decimalFigure = decimalFigure;
        }



        protected override ScaleMarkLevel[] GetLevels()
        {
            return levels;
        }

        protected override ScaleMarks[] GetMarks( FloatRange range, int minLevel )
        {
            if( minLevel < 0 ) throw new ArgumentOutOfRangeException();
            if( minLevel >= levels.Length ) return Collections.EmptyArray<ScaleMarks>.Instance;

            float interval = levels[minLevel].MinDistance;
            // Finds the first multiple of the spacing at or above range.Begin. Example: Begin 3,
            // End 22 and spacing 5 give value 5 and (17 / 5 → 3) + 1 = 4 marks: 5, 10, 15, 20.
            float value = (float)Math.Ceiling( range.Begin / interval ) * interval;

            var marks = new ScaleMarks[(int)((range.End - value) / interval) + 1];
            for( int i = 0; i < marks.Length; i++ )
            {
                marks[i] = new ScaleMarks();
                marks[i].Level = GetLevel( value, minLevel );
                marks[i].Name = GetName( value, minLevel );
                marks[i].Value = value;
                value += interval;
            }
            return marks;
        }

        private int GetLevel( float value, int minLevel )
        {
            float th = levels[minLevel].MinDistance / 10;
            for( int i = 1; minLevel + i < levels.Length; i++ )
            {
                // Returns the last level whose spacing divides the value, within a tenth of the
                // base spacing. With levels 1, 5, 10, 50 and minLevel 0, value 15 divides by 5 but
                // not 10 and gets level 1; value 10 fails only at 50 and gets level 2.
                if( Math.Abs( value % levels[minLevel + i].MinDistance ) > th ) return minLevel + i - 1;
            }
            return levels.Length - 1;
        }

        private string GetName( float value, int minLevel )
        {
            // Decimals drop by one for each power of ten above the finest level. With
            // decimalFigure 2, minLevel 0 (spacing 0.01) formats as 0.00, and minLevel 4 (spacing
            // 1) uses plain formatting.
            int nameDecimal = decimalFigure - minLevel / 2;
            if( nameDecimal <= 0 ) return string.Format( "{0}", value );
            else return string.Format( "{0:0." + new string( '0', nameDecimal ) + "}", value );
        }

        protected override string GetMaxText()
        {
            // The sign is followed by maxFigure + 1 placeholders, the digit count of 10^maxFigure,
            // so (4, 2) gives -xxxxx.xx.
            string text = "-" + new string( 'x', maxFigure + 1 );
            if( decimalFigure != 0 )
            {
                text += ".";
                text += new string( 'x', decimalFigure );
            }
            return text;
        }
    }
}
