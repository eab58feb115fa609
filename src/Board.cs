/*
 * Holds a square grid of bricks stored by column: board[x] is column x, and height[x] counts the
 * bricks stacked from y = 0 upward, with no gaps below the top. Bricks are inserted into a column
 * by shifting the ones above up, and removed by sliding the rest down, keeping each brick's pos.y
 * equal to its slot. A board can be built from a kernel string or copied, and getKernal turns it
 * back into a kernel. getRandomNewFreePos walks random adjacent cells using the shared
 * BoardGenerator.random.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using System.Text.RegularExpressions;

public class Board
{
    /// <summary>
    /// board[x][y] is the brick in column x at height y; charAt only reads slots below height[x].
    /// </summary>
    private Brick[][] board;
    /// <summary>
    /// Brick count per column; occupied slots are y = 0 .. height[x]-1.
    /// </summary>
    private int[] height;
    private int size;
    public List<string> swipes;

    /// <summary>
    /// Static, so the last step direction is shared by all Board instances and kept between calls.
    /// </summary>
    private static Point lastDirection = null;

    public Board(int width, int height)
    {
        this.swipes = new List<string>();
        this.size = height;
        board = new Brick[size][];

        for (int i = 0; i < board.Length; i++)
        {
            board[i] = new Brick[size];
        }
        this.height = new int[size];

        // When width differs from height, column height-1 gets one "_" brick per row. Each brick
        // lands at the current top, so nothing shifts. E.g. Board(4, 5) gives a 5x5 grid whose
        // column 4 holds five "_" bricks.
        if (width != height)
        {
            for (int i = 0; i < height; i++)
            {
                this.addBrick(new Brick("_", new Point(height - 1, i)));
            }
        }
    }

    public Board(int size)
    {
        this.size = size;
        board = new Brick[size][];

        for (int i = 0; i < board.Length; i++)
        {
            board[i] = new Brick[size];
        }
        height = new int[size];
    }

    /// <summary>
    /// Size is the rounded square root of the kernel length, so a 16-character kernel gives a 4x4
    /// board.
    /// </summary>
    public Board(string kernel) : this(((int)Math.Round(System.Math.Sqrt(kernel.Length))))
    {

        // The pattern matches every empty position except the start and end, so the kernel splits
        // into single characters.
        string[] splitKernel = Regex.Split(kernel, "(?!^)(?!$)");

        int row = 0;
        int column = size - 1;
        // The kernel lists rows from the top, left to right, so walking it backwards fills row 0
        // right to left, then row 1, and so on. Each brick lands on its column's top, so addBrick
        // never shifts. E.g. "abcd" on 2x2 puts d at (1,0), c at (0,0), b at (1,1) and a at (0,1).
        // "_" characters become bricks and count toward height.
        for (int i = splitKernel.Length - 1; i >= 0; i--)
        {
            string c = splitKernel[i];
            Brick brick = new Brick(c, new Point(column, row));
            this.addBrick(brick);
            column--;
            if (column < 0)
            {
                row++;
                column = size - 1;
            }
        }
    }

    /// <summary>
    /// Passes each occupied slot through Brick's copy constructor and copies the heights; slots at
    /// or above a column's height stay null in the copy.
    /// </summary>
    public Board(Board b) : this(b.getSize())
    {
        for (int i = 0; i < b.board.Length; i++)
        {
            for (int y = 0; y < b.height[i]; y++)
            {
                this.board[i][y] = new Brick(b.board[i][y]);
            }
            this.height[i] = b.height[i];
        }

    }

    public Board getCopy()
    {
        return new Board(this);
    }

    /// <summary>
    /// With no start point, it keeps drawing random positions until one lands in a column that is
    /// not full, and loops forever if every column is full. With a start point, it picks uniformly
    /// among the valid neighbours, or returns null when there are none.
    /// </summary>
    public Point getRandomNewFreePos(Point from, bool preventSameDirection = false)
    {
        if (from == null)
        {
            while (true)
            {
                Point pos = randomPos();
                if (willFit(pos))
                {
                    return pos;
                }
            }
        }
        else
        {
            List<Point> addresses = getAdjacentAndPossible(from);

            if (addresses.Count == 0) return null;

            Point to = addresses[BoardGenerator.random.Next(addresses.Count)];

            // When asked, a step that repeats the previous direction is redrawn once with
            // probability one half. The redraw may repeat it again. The final direction is then
            // stored in the static lastDirection.
            if (preventSameDirection && to != null)
            {
                Point direction = new Point(to.x - from.x, to.y - from.y);
                if(lastDirection != null && direction.x == lastDirection.x 
                    && direction.y == lastDirection.y
                    && BoardGenerator.random.Next(2) == 1)
                {
                    to = addresses[BoardGenerator.random.Next(addresses.Count)];
                    direction = new Point(to.x - from.x, to.y - from.y);
                }
                lastDirection = direction;
            }
            return to;
        }
    }

    /// <summary>
    /// Candidates are the six cells at x-1..x+1 and y..y+1, including pos itself. A cell is kept if
    /// it is on the board, its column is not full, and it is no higher than that column's first
    /// empty slot. E.g. from (2,1) with height[3] = 1, (3,1) qualifies but (3,2) does not.
    /// </summary>
    private List<Point> getAdjacentAndPossible(Point pos)
    {
        List<Point> addresses = new List<Point>();
        for (int x = pos.x - 1; x <= pos.x + 1; x++)
        {
            for (int y = pos.y; y <= (pos.y + 1); y++)
            {
                Point point = new Point(x, y);
                if (onBoard(point))
                {
                    if (willFit(point))
                    {
                        if (notFlying(point))
                        {
                            addresses.Add(point);
                        }
                    }
                }
            }
        }
        return addresses;
    }

    public int getFreeSize()
    {
        int result = 0;

        for (int i = 0; i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                if (board[i][j] == null) result++;
            }
        }
        return result;
    }

    /// <summary>
    /// True when pos is at or below the column's first empty slot, so an insert there rests on the
    /// stack.
    /// </summary>
    public bool notFlying(Point pos)
    {
        return (pos.y <= height[pos.x]);
    }

    public bool onBoard(Point pos)
    {
        return (pos.x >= 0 && pos.y >= 0 && pos.x < size && pos.y < size);
    }

    /// <summary>
    /// Checks only column capacity; pos.y is ignored.
    /// </summary>
    private bool willFit(Point pos)
    {
        return (height[pos.x] < size);
    }

    /// <summary>
    /// Picks a random column and a random y among its existing bricks, or 0 when the column is
    /// empty. The column may be full; willFit checks that.
    /// </summary>
    public Point randomPos()
    {
        int x = BoardGenerator.random.Next(size);
        int h = height[x];
        return new Point(x, h > 0 ? BoardGenerator.random.Next(h) : 0);
    }

    /// <summary>
    /// Inserts at pos.y and moves each brick from pos.y upward one slot, updating its pos.y. The
    /// caller must keep pos.y &lt;= height[x] and the column below size, or the shift indexes past
    /// the column array. E.g. with height 2, inserting at 0 moves the brick at 1 to 2 and the brick
    /// at 0 to 1.
    /// </summary>
    public void addBrick(Brick brick)
    {
        int x = brick.pos.x;
        int toY = brick.pos.y;
        for (int y = height[x] - 1; y >= toY; y--)
        {
            board[x][y + 1] = board[x][y];
            board[x][y + 1].pos.y = y + 1;
        }

        board[x][toY] = brick;
        height[x]++;
    }

    /// <summary>
    /// Slides every brick above pos down one slot, fixing its pos.y, then shrinks the column. The
    /// old top slot still holds a reference, but it sits at height[x], so charAt no longer reads
    /// it.
    /// </summary>
    public void removeChar(Point pos)
    {
        int x = pos.x;
        int y = pos.y;

        for (int i = y; i < height[x] - 1; i++)
        {
            board[x][i] = board[x][i + 1];
            board[x][i].pos.y = i;
        }

        height[x]--;
    }

    /// <summary>
    /// Writes rows from y = size-1 down to 0, left to right, with "_" for null slots. This is the
    /// order the kernel constructor reads.
    /// </summary>
    public string getKernal()
    {
        StringBuilder sb = new StringBuilder();
        for (int y = size - 1; y >= 0; y--)
        {
            for (int x = 0; x < size; x++)
            {
                Brick brick = board[x][y];
                if (brick == null)
                {
                    sb.Append('_');
                }
                else
                {
                    sb.Append(brick.label);
                }
            }
        }
        return sb.ToString();
    }

    public string toString()
    {
        return asPrettyString("\n");
    }

    /// <summary>
    /// Same row order as getKernal, but through charAt, so cells above a column's height print
    /// Brick.UNKNOWN's label. The separator follows every row, including the last.
    /// </summary>
    public string asPrettyString(string rowSeparator)
    {
        StringBuilder sb = new StringBuilder();
        for (int y = size - 1; y >= 0; y--)
        {
            for (int x = 0; x < size; x++)
            {
                sb.Append(charAt(x, y).label);
            }
            if (rowSeparator != null)
            {
                sb.Append(rowSeparator);
            }
        }
        return sb.ToString();
    }

    public Brick charAt(Point p)
    {
        return charAt(p.x, p.y);
    }

    /// <summary>
    /// A column out of range, or any y outside 0..height[x]-1, yields the shared Brick.UNKNOWN
    /// instead of null.
    /// </summary>
    private Brick charAt(int x, int y)
    {
        if (x >= board.Length || x < 0) return Brick.UNKNOWN;
        if (y >= height[x] || y < 0) return Brick.UNKNOWN;
        return board[x][y];
    }

    public int getSize()
    {
        return size;
    }

    /// <summary>
    /// Uses charAt, so cells above a column's height match only when c equals UNKNOWN's label.
    /// </summary>
    public List<Point> getPositionsWith(string c)
    {
        List<Point> result = new List<Point>();

        for (int y = size - 1; y >= 0; y--)
        {
            for (int x = 0; x < size; x++)
            {
                if (charAt(x, y).label.Equals(c))
                {
                    result.Add(new Point(x, y));
                }
            }
        }

        return result;
    }

    //Swipes decending by y value
    public void swipe(List<Point> swipe)
    {
        // The list is sorted in place, highest y first, because removeChar shifts higher bricks
        // down. Removing (0,1) before (0,2) would delete the brick that started at (0,3).
        swipe.Sort((Point p1, Point p2) =>
        {
            return p2.y - p1.y;
        });

        foreach (Point point in swipe)
        {
            removeChar(point);
        }
    }
}
