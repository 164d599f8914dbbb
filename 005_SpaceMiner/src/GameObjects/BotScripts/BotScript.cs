/*
 * Holds a bot's program as a string of one-letter commands plus eight macros, letters A to H,
 * whose text can itself hold commands and macro letters. Valid first rejects scripts whose macros
 * reach themselves, then scans the command grammar. BotCommands produces the runnable string by
 * replacing macro letters with their text until none remain, so it depends on the script having
 * passed the recursion check. In the grammar, 'b' takes a direction and a type digit from 2 to 8,
 * 'm' and 'a' each take a direction (f, u, d or z), and 'l', 'r' and the macro letters stand
 * alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpaceMiner.GameObjects.Items;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Graphics;
using Microsoft.Xna.Framework;
using Prilerel.IO;

namespace SpaceMiner.GameObjects.BotScripts
{
    public class BotScript
    {
        /// <summary>
        /// Letters searched by CheckRecurssion, the same set as the keys of _macros.
        /// </summary>
        static char[] MacroKeys = new [] {'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H'};
        public string Name = "New Script";
        public string botScript = "0";
        /// <summary>
        /// Every macro starts empty, so a macro letter with no text set expands to nothing.
        /// </summary>
        private Dictionary<char, string> _macros = new Dictionary<char, string>
        {
            {'A', string.Empty},
            {'B', string.Empty},
            {'C', string.Empty},
            {'D', string.Empty},
            {'E', string.Empty},
            {'F', string.Empty},
            {'G', string.Empty},
            {'H', string.Empty}
        };
        /// <summary>
        /// Ten voxel type slots, each filled by the constructor with a factory item.
        /// </summary>
        public VoxelTypeItem[] types = new VoxelTypeItem[10];

        public enum BotScriptError
        {
            None = 0,
            Recurssion,
            Badformat,
        }


        public BotScript()
        {
            for ( int i = 0; i < types.Length; ++ i )
            {
                types[i] = ( VoxelTypeItem )ItemFactory.GetItem( "Light Basalt" );
            }
        }


        public string GetMacro( char macro )
        {
            string script;
            // Characters other than A to H have no entry and yield an empty string.
            return _macros.TryGetValue( macro, out script ) ? script : string.Empty;
        }

        public void SetMacro( char macro, string macroText )
        {
            // Any character is stored, but BotCommands and the validators act only on A to H.
            _macros[ macro ] = macroText;
        }

        public BotScriptError Valid()
        {
            // Passed as the start index, so ValidString begins scanning at the second character of
            // botScript.
            int line = 1;
            // Recursion is checked first, so a cyclic script reports Recurssion even if it is also
            // badly formed.
            if ( CheckRecurssion( botScript, new List<char>() ) )
            {
                return BotScriptError.Recurssion;
            }
            if (ValidString( botScript, line ) != 0 )
            {
                return BotScriptError.Badformat;
            }
            return BotScriptError.None;
        }

        public string BotCommands()
        {
            var commands = botScript;
            // Each pass replaces the letters in order A to H, so a letter brought in by an earlier
            // macro is replaced later in the same pass. Example: botScript "lA", A = "mfB", B =
            // "r": the A step gives "lmfB" and the B step gives "lmfr". A letter brought in by a
            // later macro, as with B = "A", needs another pass. With a cycle the letters never run
            // out and the loop does not end; Valid's recursion check detects that case.
            while ( commands.Contains( 'A' ) ||
                    commands.Contains( 'B' ) ||
                    commands.Contains( 'C' ) ||
                    commands.Contains( 'D' ) ||
                    commands.Contains( 'E' ) ||
                    commands.Contains( 'F' ) ||
                    commands.Contains( 'G' ) ||
                    commands.Contains( 'H' ) )
            {
                commands = commands.Replace( "A", _macros['A'] );
                commands = commands.Replace( "B", _macros['B'] );
                commands = commands.Replace( "C", _macros['C'] );
                commands = commands.Replace( "D", _macros['D'] );
                commands = commands.Replace( "E", _macros['E'] );
                commands = commands.Replace( "F", _macros['F'] );
                commands = commands.Replace( "G", _macros['G'] );
                commands = commands.Replace( "H", _macros['H'] );
            }

            return commands;
        }

        /// <summary>
        /// Returns true when a macro used in the given text reaches itself again through the
        /// macros it uses; alreadyFound holds the macros being expanded.
        /// </summary>
        private bool CheckRecurssion( string cmd, List<char> alreadyFound )
        {
            // Depth-first walk in which alreadyFound is the chain of macros on the current path,
            // so meeting one again means a cycle. Example: script "A" with A = "B" and B = "A". A
            // joins the path, then B's check of text "A" finds A already on it and returns true.
            foreach ( var macro in MacroKeys )
            {
                if ( !cmd.Contains( macro ) )
                {
                    continue;
                }
                if ( alreadyFound.Contains( macro ) )
                {
                    return true;
                }
                alreadyFound.Add( macro );
                if ( CheckRecurssion( GetMacro( macro ), alreadyFound ) )
                {
                    return true;
                }
                // Removed on the way back, so a macro reached along two separate branches (A and B
                // both using C) is not mistaken for a cycle.
                alreadyFound.Remove( macro );
            }
            return false;
        }

        /// <summary>
        /// Every character that names a macro is followed.
        /// </summary>
        public bool HasRecurrence( string script, char macro )
        {
            if ( script.Contains( macro ) )
            {
                return true;
            }
            // Otherwise each macro letter in the script has its text searched in turn, so a hit at
            // any depth of nesting returns true.
            foreach ( var sym in script )
            {
                if ( _macros.ContainsKey( sym ) && HasRecurrence( _macros[ sym ], macro ) )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Scans cmd from startPos by the command grammar. It returns 0 when the end is reached, or
        /// the index where a command or its argument fails. Example: "bf3mul" from 0 reads b-f-3,
        /// m-u and l and returns 0; "bx" returns 1, the position of the bad direction.
        /// </summary>
        public static int IsValidString(string cmd, int startPos)
        {
            int index = startPos;
            while (index < cmd.Length)
            {
                if (cmd[index] == 'b')
                {
                    // Each ++index steps past the part just checked, so a missing argument at the
                    // end of the string is caught by the length test in CheckDirection or
                    // CheckType.
                    ++index;
                    if (!CheckDirection(cmd, index))
                    {
                        return index;
                    }
                    ++index;
                    if (!CheckType(cmd, index))
                    {
                        return index;
                    }
                    ++index;
                }
                else if (cmd[index] == 'm')
                {
                    ++index;
                    if (!CheckDirection(cmd, index))
                    {
                        return index;
                    }
                    ++index;
                }
                else if (cmd[index] == 'a')
                {
                    ++index;
                    if (!CheckDirection(cmd, index))
                    {
                        return index;
                    }
                    ++index;
                }
                else if (cmd[index] == 'l')
                {
                    ++index;
                }
                else if (cmd[index] == 'r')
                {
                    ++index;
                }
                else if ( cmd[index] == 'A' ||
                          cmd[index] == 'B' ||
                          cmd[index] == 'C' ||
                          cmd[index] == 'D' ||
                          cmd[index] == 'E' ||
                          cmd[index] == 'F' ||
                          cmd[index] == 'G' ||
                          cmd[index] == 'H' )
                {
                    ++index;
                }
                else
                {
                    return index;
                }
            }
            return 0;
        }

        /// <summary>
        /// Instance form of IsValidString with the same grammar and return values; Valid calls this
        /// one.
        /// </summary>
        public int ValidString(string cmd, int startPos)
        {
            int index = startPos;
            while (index < cmd.Length)
            {
                if (cmd[index] == 'b')
                {
                    ++index;
                    if (!CheckDirection(cmd, index))
                    {
                        return index;
                    }
                    ++index;
                    if (!CheckType(cmd, index))
                    {
                        return index;
                    }
                    ++index;
                }
                else if (cmd[index] == 'm')
                {
                    ++index;
                    if (!CheckDirection(cmd, index))
                    {
                        return index;
                    }
                    ++index;
                }
                else if (cmd[index] == 'a')
                {
                    ++index;
                    if (!CheckDirection(cmd, index))
                    {
                        return index;
                    }
                    ++index;
                }
                else if (cmd[index] == 'l')
                {
                    ++index;
                }
                else if (cmd[index] == 'r')
                {
                    ++index;
                }
                else if (cmd[index] == 'A' || 
                         cmd[index] == 'B' || 
                         cmd[index] == 'C' || 
                         cmd[index] == 'D' || 
                         cmd[index] == 'E' || 
                         cmd[index] == 'F' || 
                         cmd[index] == 'G' || 
                         cmd[index] == 'H' )
                {
                    ++index;
                }
                else
                {
                    return index;
                }
            }
            return 0;
        }

        /// <summary>
        /// True only for a type digit from 2 to 8 at the given position; a position past the end,
        /// meaning a missing argument, gives false.
        /// </summary>
        static bool CheckType( string cmd, int commandPosition )
        {
            if (commandPosition >= cmd.Length)
            {
                return false;
            }
            return cmd[ commandPosition ] == '2' ||
                   cmd[ commandPosition ] == '3' ||
                   cmd[ commandPosition ] == '4' ||
                   cmd[ commandPosition ] == '5' ||
                   cmd[ commandPosition ] == '6' ||
                   cmd[ commandPosition ] == '7' ||
                   cmd[ commandPosition ] == '8';
        }

        /// <summary>
        /// True only for f, u, d or z at the given position; a position past the end gives false.
        /// </summary>
        static bool CheckDirection( string cmd, int commandPosition )
        {
            if (commandPosition >= cmd.Length)
            {
                return false;
            }
            return cmd[commandPosition] == 'f' ||
                    cmd[commandPosition] == 'u' || 
                    cmd[commandPosition] == 'd' || 
                    cmd[commandPosition] == 'z';
        }
    }
}
