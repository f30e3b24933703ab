/*
 * Contract for a mod container: load and unload, loading flag, dependency id serialisation and
 * build number.
 */
namespace Modding
{
    public interface IModContainer
    {
        bool IsLoading { get; }

        void Load(ModLoadState state);

        void Unload();

        void WriteDependencyID(uLink.BitStream bitStream);

        bool IsSharedEnvironment();

        ushort GetBuildNumber();
    }
}
