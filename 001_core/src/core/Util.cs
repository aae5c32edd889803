/*
 * Holds small shared grid types: a four-way facing enum ending in an end marker, and a
 * row-and-column position.
 */
using UnityEngine;

namespace core
{
	public static class Util
	{
        public enum FaceDir
        {
            Right = 0, Up, Left, Down
            , end
        };

        public struct GridPos
        {
            public GridPos(int row, int col)
            {
                this.row = row;
                this.col = col;
            }

            public int row;
            public int col;
        }
	}

}
