/*
 * Entry point for the program; Main does nothing and ignores its arguments.
 */
using RalveTor;

namespace RalveTor {
	class Program {
		static void Main(string[] args) {
		}
	}
}
