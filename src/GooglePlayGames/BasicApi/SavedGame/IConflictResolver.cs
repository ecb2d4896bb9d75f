/*
 * Settles a conflict in one of two ways: pick one metadata, or give the chosen metadata with a
 * metadata update and new data.
 */
namespace GooglePlayGames.BasicApi.SavedGame
{
    public interface IConflictResolver
    {
        void ChooseMetadata (ISavedGameMetadata chosenMetadata);
        void ResolveConflict (ISavedGameMetadata chosenMetadata, SavedGameMetadataUpdate metadataUpdate, byte[] updatedData);
    }
}
