/*
 * Saved-game operations that report through callbacks carrying a status, except Delete. A game is
 * opened by filename with automatic or manual conflict handling, and the metadata it yields is the
 * handle that ReadBinaryData, CommitUpdate and Delete take. Listing is done through
 * FetchAllSavedGames or a selection UI.
 */
using System;
using System.Collections.Generic;
namespace GooglePlayGames.BasicApi.SavedGame
{
    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution (string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, System.Action<SavedGameRequestStatus,ISavedGameMetadata> callback);
        void OpenWithManualConflictResolution (string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, System.Action<SavedGameRequestStatus,ISavedGameMetadata> completedCallback);
        void ReadBinaryData (ISavedGameMetadata metadata, System.Action<SavedGameRequestStatus,byte[]> completedCallback);
        /// <summary>
        /// The display limit is unsigned, so a negative count cannot be passed; the two flags
        /// control the create and delete options.
        /// </summary>
        void ShowSelectSavedGameUI (string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, System.Action<SelectUIStatus,ISavedGameMetadata> callback);
        void CommitUpdate (ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, System.Action<SavedGameRequestStatus,ISavedGameMetadata> callback);
        void FetchAllSavedGames (DataSource source, System.Action<SavedGameRequestStatus,List<ISavedGameMetadata>> callback);
        /// <summary>
        /// Delete takes no callback, so its outcome is not reported through this interface.
        /// </summary>
        void Delete (ISavedGameMetadata metadata);
    }
}
