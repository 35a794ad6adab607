/*
 * Turns a dependency JSON object into a level-range condition on a building. Parse picks the
 * subclass from the dependsOn string and returns null for kinds it does not handle, and callers
 * drop those nulls.
 */
using DorsaLor.Info;
using SimpleJSONExt;

namespace DorsaLor.Quests.Info
{
    public class Dependency
    {
        public DependsOn DependsOn { get; private set; }

        public Dependency( DependsOn dep )
        {
            this.DependsOn = dep;
        }
        public static Dependency Parse(JSONClass data) 
        {
            var currentDeps = (string)data["dependsOn"];
            var enumDeps = currentDeps.ParseEnum<DependsOn>();
            switch( enumDeps )
            {
                case DependsOn.MainBuilding:
                case DependsOn.ArenaPortal:
                    return new HouseDependency( enumDeps, data );

                default:
                    return null;
            }
        }
    }

    public class HouseDependency : Dependency
    {
        public int LevelFrom { get; private set; }
        public int LevelTo { get; private set; }
       
        public HouseDependency( DependsOn dep, JSONClass data ) : base( dep )
        {
            // A single "l" pins both bounds to one level, so l 4 gives the range 4 to 4. Otherwise
            // lfrom and lto each default to 1, so an object with neither key gives the range 1 to
            // 1.
            if( data.ContainsKey( "l" ) )
            {
                this.LevelFrom = data["l"].AsInt;
                this.LevelTo = data["l"].AsInt;
            }
            else
            {
                this.LevelFrom = data.ContainsKey( "lfrom" ) ? data["lfrom"].AsInt : 1;
                this.LevelTo = data.ContainsKey( "lto" ) ? data["lto"].AsInt : 1;
            }
        }
    }
}
