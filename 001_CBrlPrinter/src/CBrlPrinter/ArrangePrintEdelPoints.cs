/*
 * Orders braille print points for output: PrintBlock keeps points whose Dot is at most 2, then
 * either splits them into vertical blocks wherever consecutive Y values are at least the width
 * apart (SeparateToBlock) or, when no such gap exists, orders the dot groups by their Y span
 * (NoDifference). Both paths end in SortEachDot, which emits one dot group after another, each row
 * by row in rising Y and left to right in X. DifferenceList, WidthY and LpOrder supply the gap and
 * span figures that pick the path. SortY, SortYD and SortYDX are alternative orderings that share
 * no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CBrlPrinter
{
   internal class ArrangePrintEdelPoints
    {
        /// <summary>
        /// Default gap threshold used by PrintBlock when no width is passed.
        /// </summary>
        private int WidthP = 18;
        internal List<PrintEdelPoint> PrintBlock( List<PrintEdelPoint> elp , int wdp = -1 )
        {
            // A negative wdp, the default, falls back to WidthP, so 0 is still an explicit width.
            var wp = wdp < 0 ? WidthP : wdp;
            var lp = new List<PrintEdelPoint>();
            foreach( var e in elp )
            {
                if( e.Dot <= 2 )
                {
                    // Builds a new point from the Dot, X and Y of each point with Dot at most 2.
                    lp.Add( new PrintEdelPoint
                    {
                        Dot = e.Dot <= 2 ? e.Dot : 1 , X = e.X , Y = e.Y
                    } );
                }
            }
            var lpr = new List<PrintEdelPoint>();
            // With zero or one point there is nothing to order, so the filtered list is returned
            // as is.
            if( lp.Count() < 2 )
            {
                lpr.AddRange( lp );
                return lpr;
            }
            // Example with wp 18: Y values 0, 5, 12 give gaps 5 and 7, none reach 18, so
            // NoDifference handles them; Y values 0, 5, 30 give a gap of 25 and go to
            // SeparateToBlock.
            if( DifferenceList( lp ).Count( y => y >= wp ) < 1 )
            {
                return NoDifference( lp , wp );
            }
            return( SeparateToBlock( lp , wp ) );
        }
        internal List<PrintEdelPoint> SeparateToBlock( List<PrintEdelPoint> lp , int wp )
        {
            var lpr = new List<PrintEdelPoint>();
            if( lp.Count < 2 )
            {
                lpr.AddRange( lp );
                return lpr;
            }
            var lpy = lp.OrderBy( t => t.Y );
            var lptp = lpy.First();
            var plb = new List<PrintEdelPoint>();
            foreach( var cp in lpy )
            {
                // Compares each point with the previous one in Y order, not with the block's first
                // point, so a block can grow taller than wp as long as each step stays below it.
                // Example with wp 18: Y 0, 5, 30, 32 give blocks {0, 5} and {30, 32}.
                if( cp.Y - lptp.Y >= wp )
                {
                    if( plb.Count() > 0 )
                    {
                        lpr.AddRange( SortEachDot( plb , 1 , 0 , 2 ) );
                    }
                    plb.Clear();
                }
                lptp = cp;
                plb.Add( cp );
            }
            if( plb.Count() > 0 )
            {
                // Flushes the last block, which the loop never closes.
                lpr.AddRange( SortEachDot( plb , 1 , 0 , 2  ) );
            }
            return( lpr );
        }
        /// <summary>
        /// Returns the Y gaps between consecutive points after sorting by Y; for fewer than two
        /// points it returns a single 0, so callers can take Max without an empty-list check.
        /// </summary>
        private List<int> DifferenceList( List<PrintEdelPoint> lp )
        {
            var lr = new List<int>();
            if( lp.Count() < 2 )
            {
                lr.Add( 0 );
                return lr;
            }
            var lsy = lp.OrderBy( t => t.Y );
            var tp = lsy.First().Y;
            foreach( var lpr in lsy.Skip( 1 ) )
            {
                lr.Add( lpr.Y - tp );
                tp = lpr.Y;
            }
            return lr;
        }
        private struct ToOrder
        {
            internal int Dot;
            internal int Width;
        }
        /// <summary>
        /// Returns the dots ordered by descending width, where x, y and z are the widths of Dot 0,
        /// Dot 1 and Dot 2. OrderByDescending is stable, so ties keep the order 1, 0, 2; example: x
        /// 4, y 4, z 9 gives 2, 1, 0.
        /// </summary>
        private List<int> LpOrder( int x , int y , int z )
        {
            var lo = new List<ToOrder>
            {
                new ToOrder{ Dot = 1 , Width = y },
                new ToOrder{ Dot = 0, Width = x },
                new ToOrder{ Dot = 2 , Width = z },
            };
            var lod = lo.OrderByDescending( t => t.Width );
            return( lod.Select( s => s.Dot ).ToList() );
        }
        private List<PrintEdelPoint> NoDifference( List<PrintEdelPoint> lp , int wp )
        {
            var lpr = new List<PrintEdelPoint>();
            var cds0 = lp.Where( t => t.Dot == 0 ).ToList();
            var cds1 = lp.Where( t => t.Dot == 1 ).ToList();
            var cds2 = lp.Where( t => t.Dot == 2 ).ToList();
            var cdl0 = DifferenceList( cds0 );  //  最大値が大きいほどワイドが要求される
            var cdl1 = DifferenceList( cds1 );
            var cdl2 = DifferenceList( cds2 );
            // lpo[0] is the dot group with the widest Y span.
            var lpo = LpOrder( WidthY( cds0 ) , WidthY( cds1 ) , WidthY( cds2 ) );
            var lpe = new List<PrintEdelPoint>();
            switch( lpo[ 0 ] )
            {
            case 0:
                lpe = lp.Except( cds0 ).ToList();   //  Dot1とDot2 のみ
                break;
            case 1:
                lpe = lp.Except( cds1 ).ToList();   //  Dot0とDot2 のみ
                break;
            case 2:
                lpe = lp.Except( cds2 ).ToList();   //  Dot0,Dot1 のみ
                break;
            default:
                break;
            }
            // Only when Dot 2 is widest and taking it out leaves a gap of at least wp among the
            // other points are those points split into blocks, after all Dot 2 points. Taking a
            // group out can open such a gap: with wp 18, Dot 2 at Y 0, 10, 20, 30, 40 and Dot 0 at
            // Y 0 and 25 have no gap of 18 together, but the Dot 0 points alone have a gap of 25.
            if( DifferenceList( lpe ).Max() >= wp && lpo[ 0 ] == 2 )
            {
                lpr.AddRange( SortEachDot( lp , lpo[ 0 ] , -1 , -1 ) ); // Dot2
                lpr.AddRange( SeparateToBlock( lpe , wp ) );  // Dot0 - Dot1 のBlock化
            }
            else
            {
                // Otherwise each group is emitted whole, widest Y span first.
                lpr.AddRange( SortEachDot( lp , lpo[ 0 ] , lpo[ 1 ] , lpo[ 2 ] ) );
            }
            return lpr;
        }
        internal int WidthY( List<PrintEdelPoint> ls )
        {
            // Span from lowest to highest Y; 0 for fewer than two points.
            return( ls.Count() < 2 ? 0 : ls.Max( l => l.Y ) - ls.Min( l => l.Y ) );
        }
        internal int WidthX( List<PrintEdelPoint> ls )
        {
            return( ls.Count() < 2 ? 0 : ls.Max( l => l.X ) - ls.Min( l => l.X ) );
        }
        /// <summary>
        /// Emits the points of dot nf, then ns, then nt; a negative value skips that slot. Within a
        /// group, rows go from lowest to highest Y and each row left to right by X. Example: Y from
        /// 3 to 5 gives Range(3, 3), that is rows 3, 4 and 5, with empty rows adding nothing.
        /// Points whose Dot matches no slot are left out.
        /// </summary>
        internal List<PrintEdelPoint> SortEachDot( List<PrintEdelPoint> ls , int nf = 1 , int ns = 0 , int nt = 2 )
        {
            var lpr = new List<PrintEdelPoint>();
            if( nf >= 0 )
            {
                var dl1 = ls.Where( t => t.Dot == nf ).OrderBy( l => l.Y );
                if( dl1.Count() > 1 )
                {
                    foreach( var y in Enumerable.Range( dl1.Min( l => l.Y ) , dl1.Max( l => l.Y ) - dl1.Min( m => m.Y ) + 1 ) )
                    {
                        lpr.AddRange( dl1.Where( l => l.Y == y ).OrderBy( k => k.X ) );
                    }
                }
                else
                {
                    lpr.AddRange( dl1 );
                }
            }
            if( ns >= 0 )
            {
                var dl2 = ls.Where( t => t.Dot == ns ).OrderBy( l => l.Y );
                if( dl2.Count() > 1 )
                {
                    foreach( var y in Enumerable.Range( dl2.Min( l => l.Y ) , dl2.Max( l => l.Y ) - dl2.Min( m => m.Y ) + 1 ) )
                    {
                        lpr.AddRange( dl2.Where( t => t.Y == y ).OrderBy( s => s.X ) );
                    }
                }
                else
                {
                    lpr.AddRange( dl2 );
                }
            }
            if( nt >= 0 )
            {
                var dl0 = ls.Where( t => t.Dot == nt ).OrderBy( l => l.Y );
                if( dl0.Count() > 1 )
                {
                    foreach( var y in Enumerable.Range( dl0.Min( l => l.Y ) , dl0.Max( l => l.Y ) - dl0.Min( m => m.Y ) + 1 ) )
                    {
                        lpr.AddRange( dl0.Where( l => l.Y == y ).OrderBy( k => k.X ) );
                    }
                }
                else
                {
                    lpr.AddRange( dl0 );
                }
            }
            return lpr;
        }
        /// <summary>
        /// Emits points with odd Dot row by row, then all Dot 0 rows, then all Dot 2 rows, each row
        /// by X. In C# Dot % 2 is -1 for negative odd values, so those points match neither test.
        /// </summary>
        internal List<PrintEdelPoint> SortY( List<PrintEdelPoint> ls )
        {
            var lib = new List<PrintEdelPoint>();
            //Dot1
            var ldd1 = ls.Where( t => t.Dot % 2 == 1 ).OrderBy( l => l.Y );
            // Any guards Min and Max, which throw on an empty sequence.
            foreach( var y in ldd1.Any() ? Enumerable.Range( ldd1.Min( l => l.Y ) , ldd1.Max( l => l.Y ) - ldd1.Min( m => m.Y ) + 1 ) : Enumerable.Empty<int>() )
            {
                lib.AddRange( ldd1.Where( t => t.Y == y ).OrderBy( s => s.X ) );
            }
            //Dot
            var ldx = ls.Where( t => t.Dot % 2 == 0 ).OrderBy( l => l.Y );
            foreach( var y in ldx.Any() ? Enumerable.Range( ldx.Min( l => l.Y ) , ldx.Max( l => l.Y ) - ldx.Min( m => m.Y ) + 1 ) : Enumerable.Empty<int>() )
            {
                lib.AddRange( ldx.Where( l => l.Y == y && l.Dot == 0 ).OrderBy( k => k.X ) );
            }
            foreach( var y in ldx.Any() ? Enumerable.Range( ldx.Min( l => l.Y ) , ldx.Max( l => l.Y ) - ldx.Min( m => m.Y ) + 1 ) : Enumerable.Empty<int>() )
            {
                lib.AddRange( ldx.Where( l => l.Y == y && l.Dot == 2 ).OrderBy( k => k.X ) );
            }
            return lib;
        }
        /// <summary>
        /// Same as SortY, except that Dot 0 and Dot 2 are interleaved per row: each row gives its
        /// Dot 0 points, then its Dot 2 points.
        /// </summary>
        internal List<PrintEdelPoint> SortYD( List<PrintEdelPoint> ls )
        {
            var lib = new List<PrintEdelPoint>();
            //Dot1
            var ldd1 = ls.Where( t => t.Dot % 2 == 1 ).OrderBy( l => l.Y );
            foreach( var y in ldd1.Any() ? Enumerable.Range( ldd1.Min( l => l.Y ) , ldd1.Max( l => l.Y ) - ldd1.Min( m => m.Y ) + 1 ) : Enumerable.Empty<int>() )
            {
                lib.AddRange( ldd1.Where( t => t.Y == y ).OrderBy( s => s.X ) );
            }
            //Dot
            var ldx = ls.Where( t => t.Dot % 2 == 0 ).OrderBy( l => l.Y );
            foreach( var y in ldx.Any() ? Enumerable.Range( ldx.Min( l => l.Y ) , ldx.Max( l => l.Y ) - ldx.Min( m => m.Y ) + 1 ) : Enumerable.Empty<int>() )
            {
                lib.AddRange( ldx.Where( l => l.Y == y && l.Dot == 0 ).OrderBy( k => k.X ) );
                lib.AddRange( ldx.Where( l => l.Y == y && l.Dot == 2 ).OrderBy( k => k.X ) );
            }
            return lib;
        }
        /// <summary>
        /// Walks every Y from lowest to highest and, within each row, emits Dot 0, then Dot 2, then
        /// Dot 1, each by X. ls must not be empty, since Min and Max on an empty sequence throw.
        /// </summary>
        internal List<PrintEdelPoint> SortYDX( List<PrintEdelPoint> ls )
        {
            var lib = new List<PrintEdelPoint>();
            var y0 = ls.Select( e => e.Y ).Min();
            var y1 = ls.Select( e => e.Y ).Max();
            for( var y = y0 ; y <= y1 ; y++ )
            {
                var ld = ls.Where( l => l.Y == y).OrderBy(k=>k.X);
                for( int i = 0 , j = 0 ; i <= 2 ; i++)
                {
                    lib.AddRange( ld.Where( k=> k.Dot == j ));
                    // Steps j through 0, 2, 1: (0 + 2) % 3 is 2 and (2 + 2) % 3 is 1.
                    j = ( j + 2 ) % 3;
                }

            }
            return lib;
        }
    }
}
