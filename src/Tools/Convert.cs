using System;
using System.Collections.Generic;
using UnityEngine;

using MathExtension;

namespace Tools {
	
	//
	// Basic conversation from object to special stuff, defined by the system.
	//
	public static class Convert {

		//
		// To dice.
		//
		public static MathExtension.Dice[] FromDice(string dicevalues) {
			List<MathExtension.Dice> dices = new List<MathExtension.Dice>();

			MathExtension.Dice dice;

			// Parts are split on '/', empty ones dropped: "2d6+1/3" gives dice 2, 6, plus 1 and a
			// flat 3.
			string[] values = dicevalues.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string item in values) {
				if (item.Contains("d")) {
					int plus = 0;
					string[] tmp = item.Split('d');
					if (tmp[1].Contains("+")) {
						var tmp2 = tmp[1].Split('+');
						tmp[1] = tmp2[0];
						plus = System.Convert.ToInt32(tmp2[1]);
					}
					dice = new MathExtension.Dice(System.Convert.ToInt32(tmp[0]), System.Convert.ToInt32(tmp[1]), plus);

					dices.Add(dice);
				} else {
					// A part without 'd' is a flat bonus with zero dice.
					dice = new MathExtension.Dice(0, 0, System.Convert.ToInt32(item));
					dices.Add(dice);
				}
			}

			return dices.ToArray();
		}

		//
		// To hitpoints.
		//
		public static ValueClampMax ToHitpoints(object value) {
			var hp = System.Convert.ToInt32(value);
			// Hitpoints start full, with current equal to max.
			var hitpoints = new MathExtension.ValueClampMax(hp, hp);
			return hitpoints;
		}

		//
		// To damage dice.
		//
		public static MathExtension.Dice[] ToDamage( string values ) {
			var damage = FromDice(values);
			return damage;
		}

		///
		/// Convert a range "478-498" to a Range object.
		/// The max value is only optional.
		///
		public static MathExtension.Range ConvertToRange(string value) {
			string[] range = value.Split('-');

			int min = System.Convert.ToInt32(range[0]), max;

			// Without a second number, or with more than one dash, max becomes 19999; "4-6-8"
			// gives 4 to 19999.
			if (range.Length != 2) {
				max = 19999;
			} else {
				max = System.Convert.ToInt32(range[1]);
			}

			return new MathExtension.Range(min, max);
		}

		//
		// "65%" to 65.
		//
		public static int ToChance(string chance) {
			string[] choise = chance.Split('%');
			// Text before the first '%' must be an integer: "65%" gives 65.
			var number = System.Convert.ToInt32(choise[0]);
			return number;
		}

		
		///
		/// Splits a command line with this syntax into Action, Argument and Value string.
		///   "<command> <argument>:<value>"
		///
		public static void CommandArgumentsValues(string commandline, out string command, out string arguments, out string values) {
			string[] commandValues = commandline.Split(':');
			// Only the first word after the command is taken as argument: "set hp:10" gives "set",
			// "hp" and "10".
			string[] commandArguments = commandValues[0].Split(' ');
			
			command = commandArguments[0];
			arguments = commandArguments.Length > 1 ? commandArguments[1] : null;
			// Only the text between the first and second ':' is kept as the value.
			values = commandValues.Length > 1 ? commandValues[1] : null;
		}


        //
        // U3D Extension
        //
        public static int Color32ToInt(Color32 value)
        {
            // Alpha is in the top byte, so an alpha of 128 or more gives a negative int.
            return (value.a << 24) | (value.r << 16) | (value.g << 8) | (value.b);
        }

        //
        // Convert a string object like 2,12 to a 2d vector.
        //
        public static int2 ToInt2(object value)
        {
            var vals = System.Convert.ToString(value).Split(',');
            // Exactly "x,y" is expected; a missing second part throws.
            return new int2(System.Convert.ToInt32(vals[0]), System.Convert.ToInt32(vals[1]));
        }

        //
        // Convert an int to a color.
        //
        public static Color32 IntToColor32(int value)
        {
            // The cast to uint keeps the bits, so IntToColor32 reverses Color32ToInt.
            uint lvalue = (uint)value;
            return new Color32 { a = (byte)((lvalue >> 24) & 0xff), r = (byte)((lvalue >> 16) & 0xff), g = (byte)((lvalue >> 8) & 0xff), b = (byte)(lvalue & 0xff) };
        }
    }
}
