using System;
using System.Collections;
using System.IO;

namespace Sudoku
{
    class Position
    {
        public Position(int i, int j)
        {
            x = i;
            y = j;
        }
        public int x;
        public int y;
    }

    class Grid
    {
        bool solved;
        byte[,] solution = new byte[9, 9];
        byte[,] given = new byte[9, 9];
        byte[,] playfield = new byte[9, 9];
        byte[,] memory = new byte[9, 9];

        public static int CORRECT = 0;
        public static int FAULTY = 1;
        public static int GIVEN = 2;
        public static byte NONSET = 0;

        public Grid()
        {
            for (int x = 0; x < 9; x++)
            {
                for (int y = 0; y < 9; y++)
                {
                    solution[x, y] = NONSET;
                    given[x, y] = NONSET;
                    playfield[x, y] = NONSET;
                }
            }
        }

        public void Clear()
        {
            solved = false;

            for (int x = 0; x < 9; x++)
            {
                for (int y = 0; y < 9; y++)
                {
                    solution[x, y] = NONSET;
                    given[x, y] = NONSET;
                    playfield[x, y] = NONSET;
                }
            }
        }

        byte[,] Copy(byte[,] orig)
        {
            byte[,] temp = new byte[9, 9];

            for (int j = 0; j < 9; j++)
            {
                for (int i = 0; i < 9; i++)
                {
                    temp[i, j] = orig[i, j];
                }                
            }

            return temp;
        }

        public void Generate()
        {
            Random rnd = new Random();

            Clear();

            // Loops until RecursiveSolve sets solved; each pass reseeds the three diagonal boxes,
            // so a seeding with no completion is simply discarded and retried.
            while (!solved)
            {
                Clear();

                // Only the diagonal boxes (0,0), (1,1), (2,2) are seeded; they share no row,
                // column or box, so any random fill of them is conflict-free.
                for (int j = 0; j < 3; j++)
                {
                    byte[] newBox = new byte[9] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };

                    ArrayList boxList = new ArrayList(newBox);

                    for (int x = 0; x < 3; x++)
                    {

                        for (int y = 0; y < 3; y++)
                        {
                            int i = rnd.Next(boxList.Count);

                            byte selection = (byte)boxList[i];

                            boxList.RemoveAt(i);

                            // Index j*3+y, j*3+x keeps all nine picks of pass j inside diagonal
                            // box j; the x/y swap just fills it column-first.
                            solution[j * 3 + y, j * 3 + x] = selection;
                        }
                    }
                }

                RecursiveSolve(solution);
            }
        }

        /// <summary>
        /// Fills the blank cell with the fewest candidates first and backtracks; it writes into
        /// state in place, so callers pass a copy when the original must survive.
        /// </summary>
        public bool RecursiveSolve(byte [,] state)
        {
            byte[] hint = new byte[9];
            byte[] tempHint;

            Position bestPosition = new Position(-1, -1);
            
            int bestPossibles = 10;

            int possibles;

            int blanks = 0;

            for (int y = 0; y < 9; y++)
            {
                for (int x = 0; x < 9; x++)
                {
                    if (state[x, y] == NONSET)
                    {
                        // blanks counts the blank cells; when it is 1 the cell being filled is the
                        // last one, so the grid is complete without another recursion.
                        blanks++;

                        possibles = 0;

                        Position p = new Position(x, y);
                        tempHint = Hint(p, state);

                        for (int i = 1; i < 10; i++)
                        {
                            if (tempHint[i] != NONSET)
                            {
                                possibles++;
                            }
                        }

                        // Strict > keeps the first cell found with the lowest count; a cell with
                        // zero candidates ends this branch at once.
                        if (bestPossibles > possibles)
                        {
                            if (possibles == 0)
                            {
                                // No solutions here !
                                return false;
                            }
                            hint = tempHint;
                            bestPosition = p;
                            bestPossibles = possibles;
                        }
                    }
                }
            }

            /*  blanks is the count of nonset fields in the Grid
             *  BestPosition is the position of nonset field with the smallest number of possible solutions
             *  Hint is a list of numbers which can be set to BestPosition. 
             *       So hint optains one of them, then tries to solve the Grid recursive lifes. 
             */

            //  position (-1,-1) means, that no nonset field was found
            if ((bestPosition.x == -1) &&
                (bestPosition.y == -1))
            {
                // No blank cell means the state was already full on entry; that is reported as
                // false, not as a solution.
                return false;
            }

            foreach (byte i in hint) // array Hint contains 'possible' values for the field
            {
                if (i != NONSET)
                {
                    state[bestPosition.x, bestPosition.y] = i;
                    if (blanks == 1)
                    {
                        // Only the first completed grid is stored; solution then refers to the
                        // same array as state, not a copy.
                        if (!solved) {
                            solution = state;
                            solved = true;
                        }
                        return true;
                    }
                    else
                    {
                        if (RecursiveSolve(state))
                        {
                            /* The important point:
                             * Wir haben eine Belegung gefunden, die bei der (rekursiven zweiten) Ausführung von 'RecrusiveSolve'
                             * alle Felder belegt. Wir brechen also an dieser Stelle ab und ueberlassen Solution dieser Belegung.
                             * Wo das geschieht ist egal da 'solution' am Ende der Rekursion die Lösung enthet. 
                             *  Bei diesem Vorgehen werden alle Lösungen bevorzugt ("zuerst") gefunden, bei denen Felder früh in der
                             *  Tabelle empty_list.. besetzt werden. Könnte man nuetzen, um nach spezielleren Loesungen zu suchen.
                             */
                            return true;
                        } 
                        // Undo the guess before trying the next candidate so the next call sees
                        // this cell blank again.
                        state[bestPosition.x, bestPosition.y] = NONSET;
                    }
                }
            }



            /* Wir kommen hier an, wenn wir alle 'Möglichen' im aktuellen Grid ausgetestet haben.
               Eine mögliche Lösung hat bei diesen Vorgenommenen Belegungen nicht existiert. Wir sagen 
               also, dass wir im Vorgaenger-Status von Grid eine falsche Belegung gewälht haben und brechen 
               diesen Zweig der Rekursion ab.*/

            return false;
        }

        /// <summary>
        /// Two phases: first clears every cell whose value is forced by its row, column and box
        /// alone, then makes up to tries further removals that need a search to prove uniqueness.
        /// </summary>
        public void SetGiven(string difficulty)
        {
            Random rnd = new Random();

            ArrayList empty_list = new ArrayList(81);

            int tries = 0;

            int max_possible = 0;

            /* take copy of actual solution in given.
             * The solution from the 'empty' tab become the 'given' tab. 
             * As a next step we blank out the fields which have not a necessary givens.
             */
            given = Copy(solution);

            for (int x = 0; x < 9; x++)
            {
                for (int y = 0; y < 9; y++)
                {
                    empty_list.Add(new Position(y, x));
                }
            }

            // An unknown difficulty text leaves tries at 0, so only the first phase runs.
            switch (difficulty)
            {
                case "Easy":
                    tries = 10;
                    max_possible = 4;
                    break;
                case "Medium":
                    tries = 81;
                    max_possible = 4;
                    break;
                case "Hard":
                    tries = 81;
                    max_possible = 6;
                    break;
                case "Improbable":
                    tries = 81;
                    max_possible = 9;
                    break;
            }

            int i;
            // 81 random draws, not one per cell; a cell may be drawn repeatedly or never, so the
            // number cleared here varies from run to run.
            for (i = 81; i > 0; i--)
            {
                int j = rnd.Next(empty_list.Count);
                Position p = (Position)empty_list[j];

                if (IsSimpleUnique(given, p))
                {
                    given[p.x, p.y] = NONSET;
                    empty_list.RemoveAt(j);
                }
            }

            // i bounds the attempts to the cells still filled, so the loop ends even when fewer
            // than tries cells can be removed.
            i = empty_list.Count;
            while ((tries > 0) && i > 0)
            {
                int j = rnd.Next(empty_list.Count);
                Position p = (Position)empty_list[j];

                if (IsAdvancedUnique(given, p, max_possible))
                {
                    given[p.x, p.y] = NONSET;
                    tries--;
                    empty_list.RemoveAt(j);
                }
                i--;
            }
        }

        /// <summary>
        /// Blanks p in state and keeps it blank only if exactly one candidate remains; otherwise
        /// the cell is refilled from solution.
        /// </summary>
        public bool IsSimpleUnique(byte [,] state, Position p)
        {
            int possibles = 0;

            state[p.x, p.y] = NONSET;

            byte [] hint = Hint(p, state);
            foreach (byte i in hint)
            {
                if (i != NONSET)
                {
                    possibles++;
                }
            }
            if (possibles == 1)
            {
                return true;
            }
            state[p.x, p.y] = solution[p.x, p.y];
            return false;
        }

        /// <summary>
        /// Blanks p and keeps it blank only when the solution value is the one candidate that can
        /// still lead to a full grid.
        /// </summary>
        public bool IsAdvancedUnique(byte [,] state, Position p, int maxPossible)
        {
            int possibles = 0;

            state[p.x, p.y] = NONSET;

            byte[] hint = Hint(p, state);
            foreach (byte i in hint)
            {
                if (i != NONSET)
                {
                    possibles++;
                }
            }
            // maxPossible caps the search: a cell with more candidates than the level allows is
            // refilled without trying them.
            if (possibles > maxPossible)
            {
                state[p.x, p.y] = solution[p.x, p.y];
                return false;
            }

            possibles = 0;

            foreach (byte i in hint)
            {
                if (i != NONSET)
                {
                    if (i == solution[p.x, p.y])
                    {
                        possibles++;
                    }
                    else
                    {
                        // Each rival candidate is tested on a copy because RecursiveSolve fills
                        // the grid it is given.
                        byte [,] tempstate = Copy(state);
                        tempstate[p.x, p.y] = i;

                        if (RecursiveSolve(tempstate))
                        {
                            possibles++;
                        }
                    }
                    // A second viable value means the puzzle would have two answers, so the cell
                    // is put back.
                    if (possibles > 1)
                    {
                        state[p.x, p.y] = solution[p.x, p.y];
                        return false;
                    }
                }
            }
            if (possibles == 1)
            {
                state[p.x, p.y] = NONSET;
                return true;
            }
            state[p.x, p.y] = solution[p.x, p.y];
            return false;
        }

        public void Give(Position p)
        {
            given[p.x, p.y] = solution[p.x, p.y];
        }

        /// <summary>
        /// Picks random cells until number non-given cells are revealed; with fewer than number
        /// such cells left it never returns.
        /// </summary>
        public void Give(int number)
        {
            Random rnd = new Random();

            while (number > 0)
            {
                Position p = new Position(rnd.Next(9), rnd.Next(9));

                if (!IsGiven(p))
                {
                    Give(p);
                    number--;
                }
            }
        }

        /// <summary>
        /// Reads lines "name;row;nine digits"; lines without exactly three fields or with an
        /// unknown name are skipped. Row index and digit offset 48 ('0') are not range-checked.
        /// </summary>
        public void FromFile(StreamReader file)
        {
            char[] delimiterChars = { ';' };

            string line;
            string[] words;

            int index = 0;
            
            Clear();

            line = file.ReadLine();
            while (line != null)
            {
                words = line.Split(delimiterChars);

                if (words.Length == 3)
                {
                    index = Int32.Parse(words[1]);

                    switch (words[0])
                    {
                        case "solution":
                            for (int i = 0; i < 9; i++)
                            {
                                solution[i, index] = (byte)(words[2][i] - 48);
                            }
                            break;
                        case "given":
                            for (int i = 0; i < 9; i++)
                            {
                                given[i, index] = (byte)(words[2][i] - 48);
                            }
                            break;
                        case "playfield":
                            for (int i = 0; i < 9; i++)
                            {
                                playfield[i, index] = (byte)(words[2][i] - 48);
                            }
                            break;
                    }
                }
                line = file.ReadLine();
            }

            // Running the solver on the loaded grid sets solved; when the loaded solution is
            // already full it finds no blank and returns false.
            RecursiveSolve(solution);
        }

        /// <summary>
        /// Writes 27 lines, nine per array, each row as digits built by adding 48, so 0 becomes '0'
        /// and 9 becomes '9'; FromFile reads the same format.
        /// </summary>
        public void ToFile(StreamWriter file)
        {
            char[] rowDigits = new char[9];

            for (int i = 0; i < 9; i++)
            {
                file.Write("solution;");
                file.Write(""+i+";");
                for (int x = 0; x < 9; x++)
                {
                    rowDigits[x] = (char)(solution[x, i] + 48);
                }
                file.Write(rowDigits);
                file.Write('\n');
            }

            for (int i = 0; i < 9; i++)
            {
                file.Write("given;");
                file.Write("" + i + ";");
                for (int x = 0; x < 9; x++)
                {
                    rowDigits[x] = (char)(given[x, i] + 48);
                }
                file.Write(rowDigits);
                file.Write('\n');
            }
            for (int i = 0; i < 9; i++)
            {
                file.Write("playfield;");
                file.Write("" + i + ";");
                for (int x = 0; x < 9; x++)
                {
                    rowDigits[x] = (char)(playfield[x, i] + 48);
                }
                file.Write(rowDigits);
                file.Write('\n');
            }
        }
        
        /// <summary>
        /// A given cell reports GIVEN whatever c is; only non-given cells are judged CORRECT or
        /// FAULTY.
        /// </summary>
        public int Test(Position p, byte c)
        {
            if (solution[p.x, p.y] == c)
            {
                if (given[p.x, p.y] != NONSET)
                {
                    return GIVEN;
                }
                return CORRECT;
            }
            else if (given[p.x, p.y] != NONSET)
            {
                return GIVEN;
            }
            else
            {
                return FAULTY;
            }
        }

        /**
         * return a list of feasible numbers at position p in the given playfield.
         */
        public byte[] Hint(Position p, byte[,] grid, byte[] M)
        {
            int i; 

            for (i = 0; i < 9; i++)
            {
                // Every digit seen in the row, column and box is zeroed in M; blanks zero M[0],
                // which is already NONSET.
                M[grid[p.x, i]] = NONSET;
                M[grid[i, p.y]] = NONSET;
            }

            // Rounds down to the top-left cell of the 3x3 box, e.g. p.x 7 gives 6.
            int x = (p.x / 3) * 3;
            int y = (p.y / 3) * 3;

            for (i = x; i < x + 3; i++)
            {
                for (int j = y; j < y + 3; j++)
                {
                    M[grid[i, j]] = NONSET;
                }
            }

            return M;
        }

        byte[] Hint(Position p, byte [,] grid)
        {
            byte[] M = new byte[10] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
            // calling Hint whith a fixed value blocks all feasible number for this playfield in M[]
            M[0] = NONSET; // here we block the 'NONSET'
            return Hint(p, grid, M); // due M is passed to Hint by reference every change is a change of M
        }

        public byte[] Hint(Position p)
        {
            byte[] M = new byte[10] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
            M[0] = NONSET;
            M = Hint(p, given, M);
            // Strikes values from both given and playfield, so digits the player has placed also
            // count as taken.
            return Hint(p, playfield, M);                      
        }

        public void Set(Position p, byte value)
        {
            if (!IsGiven(p))
            {
                playfield[p.x, p.y] = value;
            }
        }

        /// <summary>
        /// Dragging a given copies its digit into the target and leaves the given in place; a
        /// player digit is moved and its source cleared. A player digit dropped on its own cell
        /// stays.
        /// </summary>
        public void Move(Position from, Position to)
        {
            if (this.IsGiven(from))
            {
                playfield[to.x, to.y] = given[from.x, from.y];
            }
            else if (from.x != to.x || from.y != to.y)
            {
                playfield[to.x, to.y] = playfield[from.x, from.y];
                playfield[from.x, from.y] = NONSET;
            }
        }

        public void Delete(Position p)
        {
            playfield[p.x, p.y] = NONSET;
        }

        public byte Get(Position p)
        {
            if (given[p.x, p.y] != NONSET)
            {
                return given[p.x, p.y];
            }
            if (playfield[p.x, p.y] != NONSET)
            {
                return playfield[p.x, p.y];
            }
            return NONSET;
        }

        public bool IsGiven(Position p)
        {
            return (given[p.x, p.y] != NONSET);
        }

        /// <summary>
        /// Only non-given cells are compared, so a grid whose blanks all match solution is
        /// finished.
        /// </summary>
        public bool IsFinished()
        {
            for (int y = 0; y < 9; y++)
            {
                for (int x = 0; x < 9; x++)
                {
                    if (given[x, y] == NONSET &&
                        playfield[x, y] != solution[x, y])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// memory starts all zero, so Recall before Remember empties the playfield.
        /// </summary>
        public void Remember()
        {
            memory = Copy(playfield);
        }

        public void Recall()
        {
            playfield = Copy(memory);
        }
    }
}
