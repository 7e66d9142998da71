/*
 * Download job states; the End_ states are 100 or above, all others below.
 */
namespace Client.download {
    public enum DLJobStatus {
        
        CreateList = 1,
        
        Wait = 10,
        
        Exec = 20,
        
        Suspend = 50,
        
        End_Normal = 100,
        
        End_ForceExit = 110,
        
        End_Error = 150,
    }
}
