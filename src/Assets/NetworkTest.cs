/*
 * Polls Unity's legacy connection tester on each update call until a final result is reached, and
 * stores a status message and whether NAT punch-through should be used. The caller must keep
 * calling update, because each call takes one fresh sample from Network.TestConnection. Several
 * outcomes set doneTesting at once. A blocked public port instead starts a NAT test and then waits
 * ten seconds before useNat is settled.
 */
using UnityEngine;

public class NetworkTester {
    public bool startTestConnect = true;
    public bool doneTesting      = false;
    public bool useNat           = false;
    public bool probingPublicIP  = false;

    public string testStatus;
    public string testMsg = string.Empty;

    public ConnectionTesterStatus cts = ConnectionTesterStatus.Undetermined;
    public float timer;

    public void update(){
        if( startTestConnect && !doneTesting){
            testConnection();
        }
    }

    void  testConnection (){
            // Start/Poll the connection test, report the results in a label and 
            // react to the results accordingly
            cts = Network.TestConnection();
            // Casting both sides to int lets every enum case be compared as a plain number. A
            // status with no case leaves every field untouched.
            switch ((int)cts) {
            case (int)ConnectionTesterStatus.Error: 
                testMsg = "連線測試發生未知錯誤";
                doneTesting = true;
                break;
            
            // Undetermined leaves doneTesting false, so the next update polls again.
            case (int)ConnectionTesterStatus.Undetermined: 
                testMsg = "連線測試進行中";
                doneTesting = false;
                break;
            
            case (int)ConnectionTesterStatus.PublicIPIsConnectable:
                testMsg = "偵測到對外IP，連接埠可以網際網路存取";
                useNat = false;
                doneTesting = true;
                break;
            
            case (int)ConnectionTesterStatus.PublicIPPortBlocked:
                testMsg = "偵測到對外IP，連接埠不可以網際網路存取";
                
                useNat = false;
                // The first blocked result starts a NAT test and sets a deadline. Later polls that
                // still report blocked wait until Time.time passes it and then settle on NAT.
                // Example: blocked at Time.time 42 gives timer 52, so testing ends on the first
                // blocked poll after 52.
                if (!probingPublicIP) {
                    cts = Network.TestConnectionNAT();
                    probingPublicIP = true;
                    testStatus = "Testing if blocked public IP can be circumvented";
                    timer = Time.time + 10;
                } else if (Time.time > timer) {
                    probingPublicIP=false; 		// Probing done
                    useNat = true;
                    doneTesting = true;
                }
                break;
            
            // doneTesting is not changed here, so polling goes on while no server is running.
            case (int)ConnectionTesterStatus.PublicIPNoServerStarted:
                testMsg = "偵測到對外IP，但伺服器沒有建立新遊戲，沒有連接埠可以存取";
                break;
            
            case (int)ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
                testMsg = "有連接埠限制的NAT類型，可以NAT穿透給每個使用者，但不可以雙向";
                useNat = true;
                doneTesting = true;
                break;
            
            case (int)ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
                testMsg = "雙向NAT類型，不可以NAT穿透給其他雙向NAT，或有連接埠限制NAT ";
                useNat = true;
                doneTesting = true;
                break;
            case (int)ConnectionTesterStatus.NATpunchthroughFullCone:
            case (int)ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
                testMsg = "充分錐體型可以NAT穿透";
                useNat = true;
                doneTesting = true;
                break;
            }
    }

  
}
