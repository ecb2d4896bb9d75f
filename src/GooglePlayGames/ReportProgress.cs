/*
 * Internal delegate that takes an id and a double progress, with a bool callback.
 */
using System;
namespace GooglePlayGames
{
    internal delegate void ReportProgress (string id, double progress, System.Action<bool> callback);
}
