/*
 * Defines the shared newline marker and the numeric action and status codes that the log records
 * cast to int.
 */
namespace syntax.LogFx
{
    public class BasicTypes
    {
        public BasicTypes() { }

        /// <summary>
        /// Used by MessageEnricher when no replacement is passed.
        /// </summary>
        public static readonly string NewlineReplacement = "[n]";

        /// <summary>
        /// Action codes are grouped by area in ranges of ten or a hundred, with gaps between them.
        /// The category-tree codes are not declared in numeric order (380 and 381 appear before
        /// 320).
        /// </summary>
        public enum eventAction
        {
            None = 0,
            //Export
            ExportChannels = 10,
            ExportClips = 12,
            ExportAdwordsAds_Csv = 15,
            ExportAdwords_Aea = 16,
            ExportRetargetingFeed = 17,
            //Generate
            GenerateChannel = 20,
            //Render
            RenderSlot = 23,
            RenderClip = 24,
            RenderClip_P = 25,
            RenderClip_F = 26,
            //Import
            ImportFeed = 50,
            ImportClips = 52,
            //SendNotifications
            SendNotifications = 80,
            //Transfer
            TransferRenderedChannels = 90,
            TaskTimeoutInterception = 95,
            //Login
            Login = 111,
            //Sync
            Sync = 150,
            //CategoryTree
            CreateObject = 310,
            SoftDeleteObject = 380,
            HardDeleteObject = 381,
            MoveObject = 320,
            RenameObject = 330,
            ModifyObject = 340,
            ActivateObject = 350,
            DeactivateObject = 360,
            ToggleObjectActivationStatus = 370,
            //Service
            StartService = 501,
            StopService = 502
        }
        /// <summary>
        /// Status codes are zero or negative and banded by thousands: 0 is OK, the -1000s are
        /// warnings, the -2000s are errors and -3000 is debug. Declaration order differs from
        /// numeric order; for example, -1002 follows -1016. Changing a value changes the code that
        /// gets logged.
        /// </summary>
        public enum eventMessage
        {
            //into the 'OK' zone
            OK = 0,
            //into the 'warning' zone
            Warning = -1000,
            Warning_NoResultsClip = -1008,
            Warning_NoResultsSlot = -1016,
            Warning_SomeChannelsNotRendered = -1002,
            //into the 'error' zone
            Error = -2000,
            Error_FileAccess = -2100,
            Error_FileTransfer = -2150,
            Error_HttpConnection = -2200,
            Error_Authentication = -2300,
            Error_NoResultsSlot = -2016,
            Error_ExportTaskTimeoutForcedAbort = -2400,
            //into the 'debug' zone
            Debug = -3000
        }
    }
}
