/*
 * Runs micro-transaction web API calls through Steam's HTTP interface and turns their JSON replies
 * into game state and events. Each request method builds a request on the shared handle, records
 * its operation name in currOption, and binds the returned API call to one shared completion call
 * result. Streamed chunk callbacks store the offset and size of the body. On completion, read()
 * fetches that chunk, parses it, and branches on currOption to set currency, build a report array
 * or raise onBuySuccess. A purchase runs initTxn, then Steam's authorization callback issues
 * finalizeTxn itself. Handle, operation name, offset and size are single fields, so a request
 * started before the previous one completes replaces the state read() depends on.
 */
using UnityEngine;
using Steamworks;
using System;
using Object = UnityEngine.Object;
using LitJson;
using System.Text;

public class SteamPurchase : SteamModule {

    /// <summary>
    /// Handle of the latest request; read() pulls body data from this handle, so it must still be
    /// the request whose completion is being handled.
    /// </summary>
    HTTPRequestHandle m_RequestHandle;
    protected Callback<PersonaStateChange_t> m_PersonaStateChange;
    protected Callback<HTTPRequestDataReceived_t> m_HTTPRequestDataReceived;
    /// <summary>
    /// One call result shared by every request; each send binds it to the new API call, and all
    /// completions arrive in OnHTTPRequestCompleted.
    /// </summary>
    CallResult<HTTPRequestCompleted_t> OnHTTPRequestCompletedCallResult;
    /// <summary>
    /// Delivers the user's approve or cancel decision for a transaction started by initTxn; its
    /// handler sends the finalize request.
    /// </summary>
    protected Callback<MicroTxnAuthorizationResponse_t> m_MicroTxnAuthorizationResponse;

    /// <summary>
    /// Raised after each completed request once read() has returned, whatever operation ran.
    /// </summary>
    public System.Action onReceiveData;
    /// <summary>
    /// Receives the parsed orders, but only after a getReport reply with result OK.
    /// </summary>
    public System.Action<BuyInfo[]> onGetReport;
    public System.Action onBuySuccess;


    /// <summary>
    /// Offset and byte count of the latest streamed body chunk, written by
    /// OnHTTPRequestDataReceived and consumed by read().
    /// </summary>
    private uint m_Offset;
    private uint m_BufferSize;
    ulong orderID;
    /// <summary>
    /// Name of the operation in flight; read() compares it against the exact strings "getUserInfo",
    /// "getReport", "finalizeTxn" and "refundTxn".
    /// </summary>
    string currOption;

    /// <summary>
    /// Filled from a successful getUserInfo reply; stays null until one arrives.
    /// </summary>
    public string currency;

    /// <summary>
    /// Must run before any request, or completions and authorization responses have no handler to
    /// reach.
    /// </summary>
    public override void setup() {
        m_HTTPRequestDataReceived = Callback<HTTPRequestDataReceived_t>.Create(OnHTTPRequestDataReceived);
        OnHTTPRequestCompletedCallResult = CallResult<HTTPRequestCompleted_t>.Create(OnHTTPRequestCompleted);
        m_MicroTxnAuthorizationResponse = Callback<MicroTxnAuthorizationResponse_t>.Create(OnMicroTxnAuthorizationResponse);


    }

    public void checkIsPro() {
        // Asks Steam whether the DLC with this app id is installed and stores the answer on the
        // app instance.
        bool isPro = SteamApps.BIsDlcInstalled((AppId_t)520480u);
        MyApp.instance.isPro = isPro;
    }

    public void getUserInfo() {
        currOption = "getUserInfo";
        m_RequestHandle = SteamHTTP.CreateHTTPRequest(EHTTPMethod.k_EHTTPMethodGET, "https://api.steampowered.com/ISteamMicroTxnSandbox/GetUserInfo/V0001/");
        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "key", "YOUR_STEAM_PUBLISHER_KEY");
        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "steamid", SteamUser.GetSteamID().ToString());

        SteamAPICall_t hSteamAPICall = new SteamAPICall_t();
        // The streaming send delivers the body through HTTPRequestDataReceived_t callbacks, which
        // is why offset and size are tracked.
        bool ok = SteamHTTP.SendHTTPRequestAndStreamResponse(m_RequestHandle, out hSteamAPICall);
        // The call result is bound only when the send succeeded; on failure no completion arrives
        // and onReceiveData is never raised.
        if(ok) {
            OnHTTPRequestCompletedCallResult.Set(hSteamAPICall);
        }else {
            warning("getUserInfo sendHTTPRequestAndStreamResponse faild");
        }
    }

    /// <summary>
    /// Sends a one-item, quantity-one order with price as the item amount; the user's decision
    /// comes back later through MicroTxnAuthorizationResponse_t.
    /// </summary>
    public void initTxn(uint itemID, string currency, uint price, string description, string category) {
        currOption = "initTxn";
        m_RequestHandle = SteamHTTP.CreateHTTPRequest(EHTTPMethod.k_EHTTPMethodPOST, "https://api.steampowered.com/ISteamMicroTxnSandbox/InitTxn/v0002/");
        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "key", "YOUR_STEAM_PUBLISHER_KEY");
        // Random.Range with int bounds excludes the maximum, so the order id falls in 0 to
        // 2147483646 before being widened to ulong.
        orderID = (ulong)UnityEngine.Random.Range(0, int.MaxValue);
        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "orderid", orderID.ToString());
        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "steamid", SteamUser.GetSteamID().ToString());
        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "appid", "YOUR_STEAM_APP_ID");
        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "itemcount", "1");
        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "language", "EN");

        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "currency", currency);

        //param
        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "itemid[0]", itemID.ToString());
        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "qty[0]", "1");
        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "amount[0]", price.ToString());
        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "description[0]", description);
        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "category[0]", category);

        SteamAPICall_t hSteamAPICall = new SteamAPICall_t();
        bool ok = SteamHTTP.SendHTTPRequestAndStreamResponse(m_RequestHandle, out hSteamAPICall);
        OnHTTPRequestCompletedCallResult.Set(hSteamAPICall);
        if(ok) {
            OnHTTPRequestCompletedCallResult.Set(hSteamAPICall);
        }else {
            warning("initTxn sendHTTPRequestAndStreamResponse faild");
        }
    }

    /// <summary>
    /// Takes the order id as text, such as the orderid field of a BuyInfo returned by getReport.
    /// </summary>
    public void refundTxn(string orderID) {
        currOption = "refundTxn";
        m_RequestHandle = SteamHTTP.CreateHTTPRequest(EHTTPMethod.k_EHTTPMethodPOST, "https://api.steampowered.com/ISteamMicroTxnSandbox/RefundTxn/V0001/");
        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "key", "YOUR_STEAM_PUBLISHER_KEY");
        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "orderid", orderID);
        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "appid", "YOUR_STEAM_APP_ID");

        SteamAPICall_t hSteamAPICall = new SteamAPICall_t();
        bool ok = SteamHTTP.SendHTTPRequestAndStreamResponse(m_RequestHandle, out hSteamAPICall);
        OnHTTPRequestCompletedCallResult.Set(hSteamAPICall);
        if(ok) {
            OnHTTPRequestCompletedCallResult.Set(hSteamAPICall);
        }else {
            warning("refundTxn sendHTTPRequestAndStreamResponse faild");
        }
    }

    /// <summary>
    /// Asks for orders since a fixed start time, capped at 1000 results; read() turns the reply
    /// into BuyInfo entries.
    /// </summary>
    public void getReport() {
        currOption = "getReport";
        m_RequestHandle = SteamHTTP.CreateHTTPRequest(EHTTPMethod.k_EHTTPMethodGET, "https://api.steampowered.com/ISteamMicroTxnSandbox/GetReport/V0002/");
        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "key", "YOUR_STEAM_PUBLISHER_KEY");
        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "appid", "YOUR_STEAM_APP_ID");

        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "time", "2010-01-01T00:00:00Z");
        SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "maxresults", "1000");

        SteamAPICall_t hSteamAPICall = new SteamAPICall_t();
        bool ok = SteamHTTP.SendHTTPRequestAndStreamResponse(m_RequestHandle, out hSteamAPICall);
        OnHTTPRequestCompletedCallResult.Set(hSteamAPICall);
        if(ok) {
            OnHTTPRequestCompletedCallResult.Set(hSteamAPICall);
        }else {
            warning("getReport sendHTTPRequestAndStreamResponse faild");
        }
    }
    /// <summary>
    /// Each chunk overwrites these values, so read() works with the last chunk received before
    /// completion.
    /// </summary>
    void OnHTTPRequestDataReceived(HTTPRequestDataReceived_t pCallback) {
        m_Offset = pCallback.m_cOffset;
        m_BufferSize = pCallback.m_cBytesReceived;
    }

    /// <summary>
    /// If read() throws, for example on a body that is not JSON, onReceiveData is not raised.
    /// </summary>
    void OnHTTPRequestCompleted(HTTPRequestCompleted_t pCallback, bool bIOFailure) {
        ulong ctx_value = pCallback.m_ulContextValue;
        read();
        if(onReceiveData != null) {
            onReceiveData();
        }
    }

    void read() {
        // The buffer is exactly the size of the recorded chunk, and the whole buffer is decoded as
        // UTF-8 JSON.
        byte[] responseBuffer = new byte[m_BufferSize];
        bool ok = SteamHTTP.GetHTTPStreamingResponseBodyData(m_RequestHandle, m_Offset, responseBuffer, m_BufferSize);

        if(ok) {
            string json = Encoding.UTF8.GetString(responseBuffer);
            JsonData data = JsonMapper.ToObject(json);
            // Only a response.result of exactly "OK" runs the per-operation branches; anything
            // else logs the operation name with a failure message.
            string result = data["response"]["result"].ToString();
            if(result == "OK") {

                //取得使用者幣別
                if(currOption == "getUserInfo") {
                    currency = data["response"]["params"]["currency"].ToString();
                }

                //回報資料
                if(currOption == "getReport") {
                    // The count field sets the loop length, and only the first item of each order
                    // is read; for example, count 2 gives two entries built from orders[0] and
                    // orders[1], and an order with several items reports just items[0].
                    int size = int.Parse(data["response"]["params"]["count"].ToString());
                    BuyInfo[] buyInfoArray = new BuyInfo[size];
                    for(int i = 0; i < size; i++) {
                        BuyInfo buyInfo = new BuyInfo();
                        buyInfo.orderid = data["response"]["params"]["orders"][i]["orderid"].ToString();
                        buyInfo.transid = data["response"]["params"]["orders"][i]["transid"].ToString();
                        buyInfo.status = data["response"]["params"]["orders"][i]["status"].ToString();
                        buyInfo.itemid = data["response"]["params"]["orders"][i]["items"][0]["itemid"].ToString();
                        buyInfo.itemstatus = data["response"]["params"]["orders"][i]["items"][0]["itemstatus"].ToString();
                        buyInfoArray[i] = buyInfo;
                    }
                    if(onGetReport != null)
                        onGetReport(buyInfoArray);
                }

                // currOption holds this value only after the authorization handler sent the
                // finalize request.
                if(currOption == "finalizeTxn") {
                    //購買成功
                    warning("購買成功");
                    if(onBuySuccess != null)
                        onBuySuccess();
                }

                if(currOption == "refundTxn") {
                    warning("退貨成功");
                }
            }else {
                warning(currOption + " Request result faild");
            }
        }else {
            warning("GetHTTPStreamingResponseBodyData faild");
        }
    }

    void OnMicroTxnAuthorizationResponse(MicroTxnAuthorizationResponse_t pCallback) {
        // A value of 1 means the user approved; any other value only logs a cancel warning and
        // raises no event.
        if(pCallback.m_bAuthorized == 1) {
            SteamAPICall_t hSteamAPICall = new SteamAPICall_t();
            //允許交易

            currOption = "finalizeTxn";
            m_RequestHandle = SteamHTTP.CreateHTTPRequest(EHTTPMethod.k_EHTTPMethodPOST, "https://api.steampowered.com/ISteamMicroTxnSandbox/FinalizeTxn/V0001/");
            SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "key", "YOUR_STEAM_PUBLISHER_KEY");
            // Order id and app id come from the callback, not the stored orderID, so the finalize
            // targets exactly the order Steam authorized.
            SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "orderid", pCallback.m_ulOrderID.ToString());
            SteamHTTP.SetHTTPRequestGetOrPostParameter(m_RequestHandle, "appid", pCallback.m_unAppID.ToString());


            bool ok = SteamHTTP.SendHTTPRequestAndStreamResponse(m_RequestHandle, out hSteamAPICall);
            if(ok) {
                OnHTTPRequestCompletedCallResult.Set(hSteamAPICall);
            }else {
                warning("finalizeTxn sendHTTPRequestAndStreamResponse faild");
            }
        }else {
            warning("取消交易");
        }
    }


    /// <summary>
    /// One order from a report, with every field kept as the text of the JSON value; itemid and
    /// itemstatus come from the order's first item.
    /// </summary>
    public class BuyInfo {
        public string orderid;
        public string transid;
        public string status;
        public string itemid;
        public string itemstatus;

    }

}
