/*
 * Contract for recording: start, stop, discard and share, plus queries for availability, active
 * recording and a finished recording.
 */
namespace melritec.unity.pirates.replay
{
    public interface IReplayer
    {
        void StartRecording();
        void StopRecording();
        void DiscardRecordedVideo();

        void ShowShareDialog();

        bool IsAvailable();
        bool IsRecording();
        bool IsRecorded();
    }
}
