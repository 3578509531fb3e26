/*
 * A fake console screen for the host: a fixed 100 by 50 grid of BufferCell values that scripts can
 * write to and read back. Every read and write goes through IsValidBufferLocation, so coordinates
 * outside the grid are skipped rather than raising errors. Keyboard input throws
 * NotImplementedException, while scrolling and flushing input do nothing.
 */
using System;
using System.Management.Automation.Host;

namespace Eldatix.CD.PowerShell
{
    internal class PowerShellHostRawUserInterface : PSHostRawUserInterface
    {
        private const int Width = 100;
        private const int Height = 50;

        private readonly BufferCell[,] _bufferCells;

        public PowerShellHostRawUserInterface()
        {
            ForegroundColor = ConsoleColor.Gray;
            BackgroundColor = ConsoleColor.Black;
            BufferSize = new Size(Width, Height);
            MaxWindowSize = new Size(Width, Height);
            MaxPhysicalWindowSize = new Size(Width, Height);
            // The grid is indexed [x, y], column first, so its first dimension is Width and its
            // second is Height.
            _bufferCells = new BufferCell[Width, Height];
        }

        public override ConsoleColor ForegroundColor { get; set; }

        public override ConsoleColor BackgroundColor { get; set; }

        public override Coordinates CursorPosition { get; set; }

        public override int CursorSize { get; set; }

        public override string WindowTitle { get; set; }

        public override Coordinates WindowPosition { get; set; }

        public override Size WindowSize { get; set; }

        public override Size BufferSize { get; set; }

        public override Size MaxWindowSize { get; }

        public override Size MaxPhysicalWindowSize { get; }

        public override bool KeyAvailable => throw this.CreateNotImplementedException($"{nameof(KeyAvailable)} property");

        public override KeyInfo ReadKey(ReadKeyOptions options)
            => throw this.CreateNotImplementedException($"{nameof(ReadKey)} method");

        public override void FlushInputBuffer()
        {
        }

        /// <summary>
        /// The result has the rectangle's inclusive size, and cells that fall outside the grid keep
        /// their default value. For example, Left 98 and Right 101 give width 4, but only columns
        /// 98 and 99 are copied, into result columns 0 and 1.
        /// </summary>
        public override BufferCell[,] GetBufferContents(Rectangle rectangle)
        {
            int width = rectangle.Right - rectangle.Left + 1;
            int height = rectangle.Bottom - rectangle.Top + 1;
            var result = new BufferCell[width, height];

            for (int x = rectangle.Left; x <= rectangle.Right; x++)
                for (int y = rectangle.Top; y <= rectangle.Bottom; y++)
                {
                    if (IsValidBufferLocation(x, y))
                    {
                        int resultX = x - rectangle.Left;
                        int resultY = y - rectangle.Top;

                        result[resultX, resultY] = _bufferCells[x, y];
                    }
                }

            return result;
        }

        /// <summary>
        /// Places contents[0, 0] at origin and copies each cell to its offset from there; cells
        /// landing outside the grid are dropped.
        /// </summary>
        public override void SetBufferContents(Coordinates origin, BufferCell[,] contents)
        {
            for (int x = 0; x < contents.GetLength(0); x++)
                for (int y = 0; y < contents.GetLength(1); y++)
                {
                    int realX = origin.X + x;
                    int realY = origin.Y + y;

                    if (IsValidBufferLocation(realX, realY))
                        _bufferCells[realX, realY] = contents[x, y];
                }
        }

        /// <summary>
        /// Fills the inclusive rectangle with one cell value, clipped to the grid.
        /// </summary>
        public override void SetBufferContents(Rectangle rectangle, BufferCell fill)
        {
            for (int x = rectangle.Left; x <= rectangle.Right; x++)
                for (int y = rectangle.Top; y <= rectangle.Bottom; y++)
                {
                    if (IsValidBufferLocation(x, y))
                        _bufferCells[x, y] = fill;
                }
        }

        public override void ScrollBufferContents(Rectangle source, Coordinates destination, Rectangle clip, BufferCell fill)
        {
        }

        /// <summary>
        /// True only when both coordinates fall inside the grid's two dimensions.
        /// </summary>
        private bool IsValidBufferLocation(int x, int y)
        {
            if (x < 0 || x >= _bufferCells.GetLength(0))
                return false;

            if (y < 0 || y >= _bufferCells.GetLength(1))
                return false;

            return true;
        }
    }
}
