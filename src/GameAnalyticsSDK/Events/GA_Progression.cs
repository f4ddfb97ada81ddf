using System.Collections.Generic;

using GameAnalyticsSDK.Wrapper;

namespace GameAnalyticsSDK.Events
{
    
    /// <summary>
    /// Every overload funnels into CreateEvent. Levels a caller omits are passed as null. The path
    /// is filled strictly in order, so no overload takes a third level without a second.
    /// </summary>
    public static class GA_Progression
    {
        /// <summary>
        /// Add a new Progression Event with a progress status and list of fields.
        /// </summary>
        /// <param name="progression01">Progression status (Use proper enum for progressionStatus (GAProgressionStatus.Complete/Fail/Start)</param>
        /// <param name="fields">Fields: A dictionary of additional key/values to send with the event.</param>
        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, IDictionary<string, object> fields) {

			// Sends only the first progression level, with no score.
			CreateEvent(progressionStatus, progression01, null, null, null, fields);

        }

        /// <summary>
        /// Add a new Progression Event with a progress status, progression path and list of fields.
        /// </summary>
        /// <param name="progression01">Progression status (Use proper enum for progressionStatus (GAProgressionStatus.Complete/Fail/Start)</param>
        /// <param name="progression02">Required: World</param>
        /// <param name="fields">Fields: A dictionary of additional key/values to send with the event.</param>
		public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, IDictionary<string, object> fields) {

			// Sends the first two progression levels, with no score.
			CreateEvent(progressionStatus, progression01, progression02, null, null, fields);
			
		}

        /// <summary>
        /// Add a new Progression Event with a progress status, progression path and list of fields.
        /// </summary>
        /// <param name="progression01">Progression status (Use proper enum for progressionStatus (GAProgressionStatus.Complete/Fail/Start)</param>
        /// <param name="progression02">Required: World</param>
        /// <param name="progression03">Required: Level</param>
        /// <param name="fields">Fields: A dictionary of additional key/values to send with the event.</param>
		public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, IDictionary<string, object> fields) {

			// Sends the full three-level path, with no score.
			CreateEvent(progressionStatus, progression01, progression02, progression03, null, fields);
			
		}

        /// <summary>
        /// Add a new Progression Event with a progress status and list of fields.
        /// </summary>
        /// <param name="progression01">Progression status (Use proper enum for progressionStatus (GAProgressionStatus.Complete/Fail/Start)</param>
        /// <param name="fields">Fields: A dictionary of additional key/values to send with the event.</param>
        /// <param name="score">Required: Score</param>
		public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, int score, IDictionary<string, object> fields) {

			// The int parameter is what distinguishes this overload from the string ones.
			CreateEvent(progressionStatus, progression01, null, null, score, fields);

        }

        /// <summary>
        /// Add a new Progression Event with a progress status, progression path and list of fields.
        /// </summary>
        /// <param name="progression01">Progression status (Use proper enum for progressionStatus (GAProgressionStatus.Complete/Fail/Start)</param>
        /// <param name="progression02">Required: World</param>
        /// <param name="fields">Fields: A dictionary of additional key/values to send with the event.</param>
        /// <param name="score">Required: Score</param>
		public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score, IDictionary<string, object> fields) {

			// Sends two progression levels along with the score.
			CreateEvent(progressionStatus, progression01, progression02, null, score, fields);
			
		}

        /// <summary>
        /// Add a new Progression Event with a progress status, progression path and list of fields.
        /// </summary>
        /// <param name="progression01">Progression status (Use proper enum for progressionStatus (GAProgressionStatus.Complete/Fail/Start)</param>
        /// <param name="progression02">Required: World</param>
        /// <param name="progression03">Required: Level</param>
        /// <param name="fields">Fields: A dictionary of additional key/values to send with the event.</param>
        /// <param name="score">Required: Score</param>
		public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score, IDictionary<string, object> fields) {

			// Sends the full path and the score.
			CreateEvent(progressionStatus, progression01, progression02, progression03, score, fields);
			
		}

		/// <summary>
		/// score is nullable so that overloads without a score can be told apart. A score of 0
		/// still has a value and is sent through the with-score call.
		/// </summary>
		private static void CreateEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int? score, IDictionary<string, object> fields) {

			if (score.HasValue) {
				// score.Value is safe here because HasValue was checked just above.
				GA_Wrapper.AddProgressionEventWithScore(progressionStatus, progression01, progression02, progression03, score.Value, fields);
			} else {
				GA_Wrapper.AddProgressionEvent(progressionStatus, progression01, progression02, progression03, fields);
			}
		}
    }
}
