/*
 * Holds the name of a class to create. It can be built empty and filled later through ClassName,
 * or given the name in its constructor; the value is stored and returned without any checks.
 */
using telrara.Buses;
using System.Windows;

namespace telrara.Objects
{
    //-----------------------------------------
    // Create object args
    //-----------------------------------------
    public class CCreateObjectArgs
    {

        /// <summary>
        /// Stays null until a name is given, so ClassName returns null for an instance made with
        /// the parameterless constructor.
        /// </summary>
        private string _className;

        //-----------------------------------------
        // Create object args::constructor
        //-----------------------------------------
        public CCreateObjectArgs()
        {

        }

        //-----------------------------------------
        // Create object args::constructor
        //-----------------------------------------
        public CCreateObjectArgs(string className)
        {
            _className = className;
        }

        //-----------------------------------------
        // Create object args::class name
        //-----------------------------------------
        public string ClassName 
        {
            get 
            { 
                return _className; 
            }
            set 
            { 
                _className = value; 
            }
        }

    }
    
}
