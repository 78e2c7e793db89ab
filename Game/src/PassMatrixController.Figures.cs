/*
 * Provides the figure logic in three groups. Grid helpers turn a cell index into its rectangle in
 * the unit square, reflect such rectangles and merge them. ChangeEffect returns a rearranged or
 * recoloured copy of an integer list for one of 29 numbered modes. GetRandomModeOrder picks a
 * stored combination of mode numbers and returns them reordered by Global.CreatRandomList. The
 * rectangles use Rect's four slots as left, bottom, right and top edges rather than position and
 * size, and FoldRect and CombineRect rely on that layout. The clockwise field is the only shared
 * state: ChangeEffect's modes 0 to 4 index the list through it, so it has to be filled before
 * those modes are used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public partial class PassMatrixController : AssessmentTest
{
    /// <summary>
    /// Ordered positions in the list given to ChangeEffect; modes 0 to 4 move values along this
    /// order, so every entry must be a valid index into that list.
    /// </summary>
    int[] clockwise;
    /// <summary>
    /// Reflects a corner-form rectangle across a line, swapping the two edges on the reflected axis
    /// so the lower edge stays in the first slot. Mode 0 mirrors across y = 1, modes 1 and 4 across
    /// x = 0, mode 2 across y = 0 and mode 3 across x = 1. Example: mode 3 on (0, 0.5, 0.25, 0.75)
    /// gives (1.75, 0.5, 2, 0.75).
    /// </summary>
    private Rect FoldRect(Rect rt, int mode)
    {
        if (mode == 0)
        {
            //垂直上下翻转
            return new Rect(rt.x, 2 - rt.height, rt.width, 2 - rt.y);
        }
        if (mode == 1)
        {
            //水平左右翻转
            return new Rect(-rt.width, rt.y, -rt.x, rt.height);
        }
        if (mode == 2)
        {
            //垂直上下翻转
            return new Rect(rt.x, -rt.height, rt.width, -rt.y);
        }
        if (mode == 3)
        {
            //水平左右翻转
            return new Rect(2 - rt.width, rt.y, 2 - rt.x, rt.height);
        }
        if (mode == 4)
        {
            //水平左右翻转
            return new Rect(-rt.width, rt.y, -rt.x, rt.height);
        }
        // Any other mode returns the input rectangle as it is.
        return rt;
    }
    /// <summary>
    /// Returns the bounding box of two corner-form rectangles by taking the smaller left and bottom
    /// edges and the larger right and top edges. Example: (0, 0.5, 0.5, 1) and (0.5, 0, 1, 0.5)
    /// combine to (0, 0, 1, 1). Width and height are compared as edges, not as sizes.
    /// </summary>
    private Rect CombineRect(Rect rectA, Rect rectB)
    {
        return new Rect(rectA.x > rectB.x ? rectB.x : rectA.x,
            rectA.y > rectB.y ? rectB.y : rectA.y,
            rectA.width < rectB.width ? rectB.width : rectA.width,
            rectA.height < rectB.height ? rectB.height : rectA.height);
    }
    /// <summary>
    /// Maps a cell index of a 4 by 4 grid, numbered row by row from the top-left, to its cell in
    /// the unit square with y pointing up, returned as left, bottom, right, top. Example: index 6
    /// is column 2, row 1, giving (0.5, 0.5, 0.75, 0.75).
    /// </summary>
    private Rect GetLocate_16(int index)
    {
        // Adds 16 until the index is non-negative, because C#'s % keeps the sign of a negative
        // operand; -3 becomes 13, the cell (0.25, 0, 0.5, 0.25).
        for (; index < 0; index = index + 16) ;
        // Indices of 16 and above wrap, so 17 yields the same cell as 1.
        index %= 16;
        // index % 4 gives the column and the left edge; index / 4 is the row counted down from the
        // top edge at 1, with the bottom a quarter below it.
        return new Rect((index % 4) / 4f, 1 - (((int)index / 4) / 4f) - 0.25f, (index % 4) / 4f + 0.25f, 1 - ((int)index / 4) / 4f);
    }
    /// <summary>
    /// Same mapping for a 3 by 3 grid; 0.33333334f is the float nearest one third. Index 4 gives
    /// about (1/3, 1/3, 2/3, 2/3), index 8 about (2/3, 0, 1, 1/3), and negative indices are wrapped
    /// by adding 9.
    /// </summary>
    private Rect GetLocate_9(int index)
    {
        for (; index < 0; index = index + 9) ;
        index %= 9;
        return new Rect((index % 3) / 3f, 1 - (((int)index / 3) / 3f) - 0.33333334f, (index % 3) / 3f + 0.33333334f, 1 - ((int)index / 3) / 3f);
    }
    /// <summary>
    /// 2 by 2 version: index 3 is the bottom-right quadrant (0.5, 0, 1, 0.5), and -1 wraps to 3.
    /// </summary>
    private Rect GetLocate_4(int index)
    {
        for (; index < 0; index = index + 4) ;
        index %= 4;
        return new Rect((index % 2) / 2f, 1 - (((int)index / 2) / 2f) - 0.5f, (index % 2) / 2f + 0.5f, 1 - ((int)index / 2) / 2f);
    }
    /// <summary>
    /// Returns a rearranged copy of tl for the given mode. Modes 0 to 4 move values along
    /// clockwise, 5 and 6 rotate the whole list, and 7 to 22 and 25 to 28 permute positions 0 to 8
    /// read as a 3 by 3 grid row by row. Modes 23 and 24 change values rather than places.
    /// Fixed-index modes need at least nine entries or the indexer throws; modes outside 0 to 28
    /// return an unchanged copy.
    /// </summary>
    private List<int> ChangeEffect(List<int> tl, int mode)
    {
        // Copies element by element so the swaps below never alter the caller's list.
        List<int> ret = new List<int>();
        for (int i = 0; i < tl.Count; i++)
        {
            ret.Add(tl[i]);
        }
        switch (mode)
        {
            case 0:
                int temp;
                // The chain of adjacent swaps carries the first value to the end: clockwise[i]
                // takes the value from clockwise[i + 1] and the last slot gets the old first
                // value, so a, b, c becomes b, c, a.
                for (int i = 0; i < clockwise.Length - 1; i++)
                {
                    temp = ret[clockwise[i]];
                    ret[clockwise[i]] = ret[clockwise[i + 1]];
                    ret[clockwise[i + 1]] = temp;
                }
                break;
            case 1:
                // Same swaps run from the end, undoing mode 0: a, b, c becomes c, a, b.
                for (int i = clockwise.Length - 1; i > 0; i--)
                {
                    temp = ret[clockwise[i]];
                    ret[clockwise[i]] = ret[clockwise[i - 1]];
                    ret[clockwise[i - 1]] = temp;
                }
                break;
            case 2:
                // Stride-two swaps rotate the even and odd positions of clockwise as two separate
                // chains, each value moving two steps forward; for an even-length order this is a
                // cyclic shift by two.
                for (int i = clockwise.Length - 1; i > 1; i--)
                {
                    temp = ret[clockwise[i]];
                    ret[clockwise[i]] = ret[clockwise[i - 2]];
                    ret[clockwise[i - 2]] = temp;
                }
                break;
            case 3:
                // Undoes mode 2: each value moves two steps back along clockwise.
                for (int i = 0; i < clockwise.Length - 2; i++)
                {
                    temp = ret[clockwise[i]];
                    ret[clockwise[i]] = ret[clockwise[i + 2]];
                    ret[clockwise[i + 2]] = temp;
                }
                break;
            case 4:
                // Stride four: four interleaved chains each move one link forward; with eight
                // entries this exchanges each position with the one four steps away.
                for (int i = clockwise.Length - 1; i > 3; i--)
                {
                    temp = ret[clockwise[i]];
                    ret[clockwise[i]] = ret[clockwise[i - 4]];
                    ret[clockwise[i - 4]] = temp;
                }
                break;
            case 5:
                // Rotates the whole list left by one: [a, b, c] becomes [b, c, a]. An empty list
                // skips the loop.
                for (int i = 0; i < ret.Count - 1; i++)
                {
                    temp = ret[i];
                    ret[i] = ret[i + 1];
                    ret[i + 1] = temp;
                }
                break;
            case 6:
                // Rotates the whole list right by one: [a, b, c] becomes [c, a, b].
                for (int i = ret.Count - 1; i > 0; i--)
                {
                    temp = ret[i];
                    ret[i] = ret[i - 1];
                    ret[i - 1] = temp;
                }
                break;
            case 7:
                // Moves values one step back along the column-by-column order 0, 3, 6, 1, 4, 7, 2,
                // 5, 8, with the value at 0 wrapping to 8.
                temp = ret[0];
                ret[0] = ret[3];
                ret[3] = ret[6];
                ret[6] = ret[1];
                ret[1] = ret[4];
                ret[4] = ret[7];
                ret[7] = ret[2];
                ret[2] = ret[5];
                ret[5] = ret[8];
                ret[8] = temp;
                break;
            case 8:
                // Undoes mode 7: values move one step forward along the same order, the value at 8
                // wrapping to 0.
                temp = ret[8];
                ret[8] = ret[5];
                ret[5] = ret[2];
                ret[2] = ret[7];
                ret[7] = ret[4];
                ret[4] = ret[1];
                ret[1] = ret[6];
                ret[6] = ret[3];
                ret[3] = ret[0];
                ret[0] = temp;
                break;
            case 9:
                // Two adjacent swaps rotate positions 0 to 2 left, a, b, c becoming b, c, a; modes
                // 11 and 13 do the same on 3 to 5 and 6 to 8.
                for (int i = 0; i < 2; i++)
                {
                    temp = ret[i];
                    ret[i] = ret[i + 1];
                    ret[i + 1] = temp;
                }
                break;
            case 10:
                // Rotates positions 0 to 2 right, undoing mode 9; modes 12 and 14 are its
                // counterparts for the other two rows.
                for (int i = 2; i > 0; i--)
                {
                    temp = ret[i];
                    ret[i] = ret[i - 1];
                    ret[i - 1] = temp;
                }
                break;
            case 11:
                for (int i = 3; i < 5; i++)
                {
                    temp = ret[i];
                    ret[i] = ret[i + 1];
                    ret[i + 1] = temp;
                }
                break;
            case 12:
                for (int i = 5; i > 3; i--)
                {
                    temp = ret[i];
                    ret[i] = ret[i - 1];
                    ret[i - 1] = temp;
                }
                break;
            case 13:
                for (int i = 6; i < 8; i++)
                {
                    temp = ret[i];
                    ret[i] = ret[i + 1];
                    ret[i + 1] = temp;
                }
                break;
            case 14:
                for (int i = 8; i > 6; i--)
                {
                    temp = ret[i];
                    ret[i] = ret[i - 1];
                    ret[i - 1] = temp;
                }
                break;
            case 15:
                // Rotates column 0, 3, 6 upward: 0 takes the value from 3, 3 from 6, and 6 gets
                // the old value of 0. Modes 17 and 19 do this on columns 1, 4, 7 and 2, 5, 8.
                temp = ret[0];
                ret[0] = ret[3];
                ret[3] = ret[6];
                ret[6] = temp;
                break;
            case 16:
                // Downward rotation of column 0, 3, 6, undoing mode 15; modes 18 and 20 undo 17
                // and 19.
                temp = ret[6];
                ret[6] = ret[3];
                ret[3] = ret[0];
                ret[0] = temp;
                break;
            case 17:
                temp = ret[1];
                ret[1] = ret[4];
                ret[4] = ret[7];
                ret[7] = temp;
                break;
            case 18:
                temp = ret[7];
                ret[7] = ret[4];
                ret[4] = ret[1];
                ret[1] = temp;
                break;
            case 19:
                temp = ret[2];
                ret[2] = ret[5];
                ret[5] = ret[8];
                ret[8] = temp;
                break;
            case 20:
                temp = ret[8];
                ret[8] = ret[5];
                ret[5] = ret[2];
                ret[2] = temp;
                break;
            case 21:
                // Swaps the outer columns in every row, mirroring the grid left to right; the
                // middle column stays.
                temp = ret[0];
                ret[0] = ret[2];
                ret[2] = temp;
                temp = ret[3];
                ret[3] = ret[5];
                ret[5] = temp;
                temp = ret[6];
                ret[6] = ret[8];
                ret[8] = temp;
                break;
            case 22:
                // Swaps the top and bottom rows, mirroring the grid top to bottom.
                temp = ret[0];
                ret[0] = ret[6];
                ret[6] = temp;
                temp = ret[1];
                ret[1] = ret[7];
                ret[7] = temp;
                temp = ret[2];
                ret[2] = ret[8];
                ret[8] = temp;
                break;
            case 23:
                // Changes values, not positions: 0 to 1, 1 to 2, 2 to 0. Larger non-negative
                // values fold into 0 to 2 (5 becomes 0); negative values keep their sign under %,
                // so -2 becomes -1.
                for (int i = 0; i < ret.Count; i++)
                {
                    ret[i] = (ret[i] + 1) % 3;
                }
                break;
            case 24:
                // Adding 2 mod 3 steps values the other way, 0 to 2, 1 to 0, 2 to 1, undoing mode
                // 23 for values 0 to 2.
                for (int i = 0; i < ret.Count; i++)
                {
                    ret[i] = (ret[i] + 2) % 3;
                }
                break;
            case 25:
                // Rotates every row left at once, the same as modes 9, 11 and 13 together.
                temp = ret[0];
                ret[0] = ret[1];
                ret[1] = ret[2];
                ret[2] = temp;
                temp = ret[3];
                ret[3] = ret[4];
                ret[4] = ret[5];
                ret[5] = temp;
                temp = ret[6];
                ret[6] = ret[7];
                ret[7] = ret[8];
                ret[8] = temp;
                break;
            case 26:
                // Rotates every row right, matching modes 10, 12 and 14 together.
                temp = ret[2];
                ret[2] = ret[1];
                ret[1] = ret[0];
                ret[0] = temp;
                temp = ret[5];
                ret[5] = ret[4];
                ret[4] = ret[3];
                ret[3] = temp;
                temp = ret[8];
                ret[8] = ret[7];
                ret[7] = ret[6];
                ret[6] = temp;
                break;
            case 27:
                // Moves every column up by one, equal to modes 15, 17 and 19.
                temp = ret[0];
                ret[0] = ret[3];
                ret[3] = ret[6];
                ret[6] = temp;
                temp = ret[1];
                ret[1] = ret[4];
                ret[4] = ret[7];
                ret[7] = temp;
                temp = ret[2];
                ret[2] = ret[5];
                ret[5] = ret[8];
                ret[8] = temp;
                break;
            case 28:
                // Moves every column down by one, equal to modes 16, 18 and 20 and undoing mode
                // 27.
                temp = ret[8];
                ret[8] = ret[5];
                ret[5] = ret[2];
                ret[2] = temp;
                temp = ret[7];
                ret[7] = ret[4];
                ret[4] = ret[1];
                ret[1] = temp;
                temp = ret[6];
                ret[6] = ret[3];
                ret[3] = ret[0];
                ret[0] = temp;
                break;
        }
        return ret;
    }
    /// <summary>
    /// Picks one stored combination at random and returns its numbers in the order given by
    /// Global.CreatRandomList; every number lies between 0 and 28, the range ChangeEffect handles.
    /// </summary>
    private List<int> GetRandomModeOrder()
    {
        // Entries are separated by commas; each lists two or three numbers, each followed by a
        // semicolon. There is no trailing comma, so Split yields no empty entry.
        string allSet = "0;5;,0;8;,0;11;,0;12;,0;17;,0;18;,0;23;,0;24;,0;25;,0;26;,0;27;,0;28;,1;6;,1;7;,1;8;,1;11;,1;12;,1;17;,1;18;,1;23;,1;24;,1;25;,1;26;,1;27;,1;28;,2;5;,2;6;,2;8;,2;9;,2;11;,2;12;,2;14;,2;16;,2;17;,2;18;,2;19;,2;23;,2;24;,3;5;,3;6;,3;7;,3;8;,3;10;,3;11;,3;12;,3;13;,3;15;,3;17;,3;18;,3;20;,3;23;,3;24;,5;7;,6;8;,0;2;6;,0;2;7;,0;2;8;,0;2;11;,0;2;12;,0;2;17;,0;2;18;,0;2;23;,0;2;24;,0;2;25;,0;2;26;,0;2;27;,0;2;28;,0;3;11;,0;3;12;,0;3;17;,0;3;18;,0;3;23;,0;3;24;,0;3;25;,0;3;27;,0;3;28;,0;4;11;,0;4;12;,0;4;17;,0;4;18;,0;4;23;,0;4;24;,0;4;25;,0;4;26;,0;4;27;,0;5;8;,0;5;11;,0;5;13;,0;5;14;,0;5;19;,0;5;20;,0;5;23;,0;5;24;,0;5;28;,0;6;7;,0;6;15;,0;6;16;,0;6;23;,0;6;24;,0;6;27;,0;7;13;,0;7;14;,0;7;20;,0;7;23;,0;7;24;,0;7;26;,0;8;9;,0;8;10;,0;8;15;,0;8;18;,0;8;19;,0;8;20;,0;8;23;,0;8;24;,0;8;25;,0;9;11;,0;9;12;,0;9;18;,0;9;20;,0;9;23;,0;9;24;,0;9;26;,0;10;12;,0;10;19;,0;10;25;,0;10;26;,0;10;27;,0;11;13;,0;11;14;,0;11;16;,0;11;18;,0;11;21;,0;11;22;,0;11;23;,0;11;24;,0;12;14;,0;12;17;,0;12;19;,0;12;21;,0;12;22;,0;12;23;,0;12;24;,0;13;16;,0;13;25;,0;13;26;,0;13;28;,0;14;15;,0;14;17;,0;14;23;,0;14;24;,0;14;25;,0;14;28;,0;15;17;,0;15;18;,0;15;25;,0;15;27;,0;15;28;,0;16;17;,0;16;18;,0;16;23;,0;16;24;,0;16;25;,0;16;27;,0;17;19;,0;17;20;,0;17;22;,0;17;23;,0;17;24;,0;17;27;,0;18;19;,0;18;20;,0;18;22;,0;18;23;,0;18;24;,0;18;28;,0;19;23;,0;19;24;,0;19;26;,0;19;28;,0;20;27;,0;20;28;,0;23;25;,0;23;26;,0;23;27;,0;23;28;,0;24;25;,0;24;26;,0;24;27;,0;24;28;,0;25;27;,0;25;28;,0;26;27;,1;2;11;,1;2;12;,1;2;17;,1;2;18;,1;2;23;,1;2;24;,1;2;25;,1;2;26;,1;2;27;,1;3;5;,1;3;8;,1;3;11;,1;3;12;,1;3;17;,1;3;18;,1;3;23;,1;3;24;,1;3;25;,1;3;26;,1;3;27;,1;3;28;,1;4;11;,1;4;12;,1;4;17;,1;4;18;,1;4;23;,1;4;24;,1;4;25;,1;4;27;,1;4;28;,1;5;7;,1;5;8;,1;5;11;,1;5;14;,1;5;20;,1;5;23;,1;5;24;,1;5;28;,1;6;7;,1;6;8;,1;6;9;,1;6;12;,1;6;13;,1;6;14;,1;6;15;,1;6;16;,1;6;23;,1;6;24;,1;6;27;,1;7;13;,1;7;14;,1;7;17;,1;7;19;,1;7;20;,1;7;23;,1;7;24;,1;7;26;,1;8;9;,1;8;10;,1;8;15;,1;8;16;,1;8;18;,1;8;23;,1;8;24;,1;8;25;,1;9;12;,1;9;15;,1;9;25;,1;9;26;,1;9;27;,1;10;11;,1;10;12;,1;10;16;,1;10;18;,1;10;23;,1;10;24;,1;10;25;,1;10;27;,1;11;13;,1;11;14;,1;11;15;,1;11;21;,1;11;22;,1;11;23;,1;11;24;,1;11;25;,1;12;13;,1;12;14;,1;12;18;,1;12;20;,1;12;21;,1;12;22;,1;12;23;,1;12;24;,1;12;26;,1;13;17;,1;13;23;,1;13;24;,1;13;26;,1;13;28;,1;14;20;,1;14;26;,1;14;28;,1;15;17;,1;15;18;,1;15;23;,1;15;24;,1;15;28;,1;16;18;,1;16;27;,1;16;28;,1;17;19;,1;17;20;,1;17;21;,1;17;22;,1;17;23;,1;17;24;,1;17;27;,1;18;19;,1;18;20;,1;18;21;,1;18;22;,1;18;23;,1;18;24;,1;19;26;,1;19;27;,1;19;28;,1;20;23;,1;20;24;,1;20;26;,1;20;27;,1;23;25;,1;23;26;,1;23;27;,1;23;28;,1;24;25;,1;24;26;,1;24;27;,1;24;28;,1;25;28;,1;26;27;,2;4;5;,2;4;6;,2;4;7;,2;4;8;,2;4;10;,2;4;11;,2;4;12;,2;4;13;,2;4;15;,2;4;17;,2;4;18;,2;4;20;,2;4;23;,2;4;24;,2;5;9;,2;5;11;,2;5;13;,2;5;15;,2;5;17;,2;5;19;,2;5;22;,2;5;23;,2;5;24;,2;5;25;,2;5;27;,2;6;10;,2;6;12;,2;6;14;,2;6;16;,2;6;18;,2;6;20;,2;6;22;,2;6;23;,2;6;24;,2;6;26;,2;6;28;,2;7;13;,2;7;16;,2;7;20;,2;7;22;,2;7;23;,2;7;24;,2;7;25;,2;7;28;,2;8;10;,2;8;12;,2;8;14;,2;8;15;,2;8;17;,2;8;19;,2;8;22;,2;8;23;,2;8;24;,2;8;26;,2;8;27;,2;9;11;,2;9;18;,2;9;22;,2;9;23;,2;9;24;,2;9;26;,2;10;12;,2;10;15;,2;10;17;,2;10;22;,2;10;23;,2;10;24;,2;10;25;,2;10;26;,2;10;27;,2;10;28;,2;11;13;,2;11;16;,2;11;18;,2;11;20;,2;11;21;,2;11;22;,2;11;23;,2;11;24;,2;11;25;,2;11;28;,2;12;14;,2;12;15;,2;12;17;,2;12;19;,2;12;21;,2;12;22;,2;12;23;,2;12;24;,2;12;26;,2;12;27;,2;13;18;,2;13;20;,2;13;21;,2;13;22;,2;13;23;,2;13;24;,2;13;25;,2;13;26;,2;13;28;,2;14;17;,2;14;21;,2;14;22;,2;14;23;,2;14;24;,2;14;25;,2;14;28;,2;15;17;,2;15;21;,2;15;22;,2;15;23;,2;15;24;,2;15;25;,2;15;26;,2;15;27;,2;15;28;,2;16;18;,2;16;21;,2;16;22;,2;16;23;,2;16;24;,2;16;25;,2;16;27;,2;17;19;,2;17;21;,2;17;22;,2;17;23;,2;17;24;,2;17;25;,2;17;27;,2;18;20;,2;18;21;,2;18;22;,2;18;23;,2;18;24;,2;18;26;,2;18;28;,2;19;22;,2;19;23;,2;19;24;,2;19;26;,2;19;28;,2;20;22;,2;20;23;,2;20;24;,2;20;25;,2;20;26;,2;20;27;,2;20;28;,2;23;25;,2;23;26;,2;23;27;,2;23;28;,2;24;25;,2;24;26;,2;24;27;,2;24;28;,3;4;5;,3;4;6;,3;4;8;,3;4;9;,3;4;11;,3;4;12;,3;4;14;,3;4;16;,3;4;17;,3;4;18;,3;4;19;,3;4;23;,3;4;24;,3;5;8;,3;5;10;,3;5;12;,3;5;14;,3;5;15;,3;5;17;,3;5;19;,3;5;21;,3;5;23;,3;5;24;,3;5;26;,3;5;27;,3;6;7;,3;6;9;,3;6;11;,3;6;13;,3;6;18;,3;6;20;,3;6;21;,3;6;23;,3;6;24;,3;6;25;,3;6;28;,3;7;9;,3;7;11;,3;7;13;,3;7;15;,3;7;17;,3;7;19;,3;7;21;,3;7;23;,3;7;24;,3;7;25;,3;7;27;,3;8;10;,3;8;12;,3;8;14;,3;8;16;,3;8;18;,3;8;20;,3;8;21;,3;8;23;,3;8;24;,3;8;26;,3;8;28;,3;9;11;,3;9;17;,3;9;19;,3;9;21;,3;9;22;,3;9;23;,3;9;24;,3;9;25;,3;9;26;,3;9;27;,3;9;28;,3;10;12;,3;10;18;,3;10;21;,3;10;22;,3;10;23;,3;10;24;,3;10;25;,3;10;27;,3;11;13;,3;11;15;,3;11;17;,3;11;19;,3;11;21;,3;11;22;,3;11;23;,3;11;24;,3;11;25;,3;11;27;,3;12;14;,3;12;16;,3;12;18;,3;12;20;,3;12;21;,3;12;22;,3;12;23;,3;12;24;,3;12;26;,3;12;28;,3;13;17;,3;13;21;,3;13;23;,3;13;24;,3;13;26;,3;13;28;,3;14;16;,3;14;18;,3;14;21;,3;14;23;,3;14;24;,3;14;25;,3;14;26;,3;14;27;,3;14;28;,3;15;17;,3;15;21;,3;15;23;,3;15;24;,3;15;25;,3;15;28;,3;16;18;,3;16;21;,3;16;23;,3;16;24;,3;16;25;,3;16;26;,3;16;27;,3;16;28;,3;17;19;,3;17;21;,3;17;22;,3;17;23;,3;17;24;,3;17;27;,3;18;20;,3;18;21;,3;18;22;,3;18;23;,3;18;24;,3;18;25;,3;18;28;,3;19;21;,3;19;22;,3;19;23;,3;19;24;,3;19;25;,3;19;27;,3;19;28;,3;20;21;,3;20;22;,3;20;23;,3;20;24;,3;20;26;,3;20;27;,3;23;25;,3;23;26;,3;23;27;,3;23;28;,3;24;25;,3;24;26;,3;24;27;,3;24;28;,4;5;13;,4;5;14;,4;6;9;,4;6;10;,4;7;19;,4;7;20;,4;8;15;,4;8;16;,4;9;15;,4;9;16;,4;9;17;,4;9;20;,4;10;16;,4;10;17;,4;10;19;,4;10;20;,4;11;19;,4;11;20;,4;12;15;,4;12;16;,4;13;15;,4;13;16;,4;13;18;,4;13;19;,4;14;15;,4;14;18;,4;14;19;,4;14;20;,5;7;9;,5;7;10;,5;7;11;,5;7;12;,5;7;17;,5;7;18;,5;7;19;,5;7;20;,5;7;23;,5;7;24;,5;8;11;,5;8;13;,5;8;18;,5;8;20;,5;8;21;,5;8;22;,5;8;23;,5;8;24;,5;9;18;,5;9;20;,5;9;22;,5;9;27;,5;10;18;,5;10;20;,5;10;22;,5;10;23;,5;10;24;,5;11;18;,5;11;20;,5;11;27;,5;12;18;,5;12;20;,5;12;22;,5;12;23;,5;12;24;,5;13;18;,5;13;20;,5;13;22;,5;13;27;,5;14;18;,5;14;20;,5;14;23;,5;14;24;,6;7;10;,6;7;12;,6;7;15;,6;7;17;,6;7;21;,6;7;23;,6;7;24;,6;8;11;,6;8;12;,6;8;13;,6;8;14;,6;8;15;,6;8;16;,6;8;17;,6;8;18;,6;8;23;,6;8;24;,6;9;17;,6;9;23;,6;9;24;,6;10;15;,6;10;17;,6;10;22;,6;10;28;,6;11;15;,6;11;17;,6;11;22;,6;11;23;,6;11;24;,6;12;15;,6;12;17;,6;12;28;,6;13;15;,6;13;17;,6;13;22;,6;13;23;,6;13;24;,6;14;15;,6;14;17;,6;14;28;,7;10;16;,7;10;17;,7;10;18;,7;10;19;,7;10;20;,7;12;15;,7;12;16;,7;12;17;,7;12;18;,7;12;19;,7;12;20;,7;15;25;,7;16;21;,7;16;23;,7;16;24;,7;17;25;,7;18;21;,7;18;23;,7;18;24;,7;19;21;,7;19;25;,7;20;23;,7;20;24;,8;11;15;,8;11;16;,8;11;17;,8;11;18;,8;11;19;,8;11;20;,8;13;15;,8;13;16;,8;13;17;,8;13;19;,8;13;20;,8;15;23;,8;15;24;,8;16;21;,8;16;26;,8;17;21;,8;17;23;,8;17;24;,8;18;26;,8;19;21;,8;19;23;,8;19;24;,8;20;26;,9;15;23;,9;15;24;,9;16;23;,9;16;24;,9;17;22;,9;17;23;,9;17;24;,9;18;23;,9;18;24;,9;19;22;,9;19;23;,9;19;24;,9;20;23;,9;20;24;,10;15;21;,10;15;23;,10;15;24;,10;16;21;,10;16;23;,10;16;24;,10;17;22;,10;17;23;,10;17;24;,10;18;23;,10;18;24;,10;19;22;,10;19;23;,10;19;24;,10;20;23;,10;20;24;,11;15;23;,11;15;24;,11;16;23;,11;16;24;,11;17;23;,11;17;24;,11;18;23;,11;18;24;,11;19;21;,11;19;23;,11;19;24;,11;20;21;,11;20;23;,11;20;24;,12;15;21;,12;15;23;,12;15;24;,12;16;21;,12;16;23;,12;16;24;,12;17;23;,12;17;24;,12;18;23;,12;18;24;,12;19;23;,12;19;24;,12;20;23;,12;20;24;,13;15;23;,13;15;24;,13;16;22;,13;16;23;,13;16;24;,13;17;23;,13;17;24;,13;18;23;,13;18;24;,13;19;21;,13;19;23;,13;19;24;,13;20;21;,13;20;22;,13;20;23;,13;20;24;,14;15;21;,14;15;23;,14;15;24;,14;16;21;,14;16;22;,14;16;23;,14;16;24;,14;17;23;,14;17;24;,14;18;23;,14;18;24;,14;19;23;,14;19;24;,14;20;22;,14;20;23;,14;20;24;";
        string[] all = allSet.Split(new char[1] { ',' });
        // Random.Range with int arguments excludes the upper bound, so every entry, the last
        // included, can be chosen and the index stays inside the array.
        string oneOrder = all[UnityEngine.Random.Range(0, all.Length)];
        // RemoveEmptyEntries drops the empty piece after the final semicolon, so "0;2;6;" gives
        // three strings.
        string[] ss = oneOrder.Split(new char[1] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        // The values of list serve as indices into ss, so each must lie between 0 and ss.Length -
        // 1; ret receives one number per value.
        List<int> list = Global.CreatRandomList(ss.Length, ss.Length);
        List<int> ret = new List<int>();
        for (int i = 0; i < list.Count; i++)
        {
            // The string holds only digits and separators, so int.Parse gets plain numbers here.
            ret.Add(int.Parse(ss[list[i]]));
        }
        return ret;
    }
}
