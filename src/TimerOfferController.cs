/*
 * Runs a limited-time offer. When GameData.RecordsDone reaches 2 and no start is stored, it stamps
 * the current Unix seconds under OfferTime and resets Races to 0. While the offer lasts and the
 * banner is available, a countdown label is shown. The banner opens on enable when Races is a
 * multiple of racesBetweenOfferPopUps. Expiry compares the stamp plus offerTimeInHours against the
 * seconds now from AlleTro.Bridge.
 */
using UnityEngine;

public class TimerOfferController : MonoBehaviour
{
    [SerializeField]
    private ShopBannerController offerPopUp = null;
    [SerializeField]
    private int racesBetweenOfferPopUps = 0;
    [SerializeField]
    private int offerTimeInHours = 0;
    [SerializeField]
    private UILabel timerLabel = null;

    private bool popUpShown = false;

    void OnEnable()
    {
        // An OfferTime of 0 or more means the offer has already started, so it is stamped only
        // once.
        if( ( GameData.RecordsDone >= 2 ) && ( PlayerPrefs.GetInt( "OfferTime", -1 ) < 0 ) )
        {
            PlayerPrefs.SetInt( "Races", 0 );
            PlayerPrefs.SetInt( "OfferTime", ( int )AlleTro.Bridge.secondsFromUnixStartUntillNow() );
            PlayerPrefs.Save();
        }


        offerPopUp.ForceDisableIf( OfferHasExpired() || !offerPopUp.IsBannerAvailable() );
        timerLabel.gameObject.SetActive( !OfferHasExpired() && offerPopUp.IsBannerAvailable() );


        if( !OfferHasExpired() && offerPopUp.IsBannerAvailable() && shouldShowOffer() )
        {
            offerPopUp.OnShowBannerButtonClicked();
        }
    }

    void FixedUpdate()
    {
        if( !OfferHasExpired() && offerPopUp.IsBannerAvailable() )
        {
            int offerTimeStarted = PlayerPrefs.GetInt( "OfferTime", -1 );

            // For example, secondsLeft 3725 gives 1 hour, 2 minutes and 5 seconds, shown as
            // 01:02:05.
            int secondsLeft = ( int )( offerTimeStarted + ( offerTimeInHours * 3600 ) - AlleTro.Bridge.secondsFromUnixStartUntillNow() );
            int hours = secondsLeft / 3600;
            secondsLeft -= hours * 3600;
            int minutes = secondsLeft / 60;
            secondsLeft -= minutes * 60;
            timerLabel.text = formatedStringOf( hours ) + ":" + formatedStringOf( minutes ) + ":" + formatedStringOf( secondsLeft );
        }
        else
        {
            timerLabel.gameObject.SetActive( false );
        }
    }

    private bool shouldShowOffer()
    {
        // With racesBetweenOfferPopUps 3, Races 0, 3 and 6 show the offer. popUpShown blocks a
        // second show while the count stays on the same multiple and rearms once it moves off it.
        if( ( ( PlayerPrefs.GetInt( "Races", 0 ) % racesBetweenOfferPopUps ) == 0 ) && !popUpShown )
        {
            popUpShown = true;
            return true;
        }
        if( ( PlayerPrefs.GetInt( "Races", 0 ) % racesBetweenOfferPopUps ) != 0 )
        {
            popUpShown = false;
        }
        return false;
    }

    public bool OfferHasExpired()
    {
        int offerTimeStarted = PlayerPrefs.GetInt( "OfferTime", -1 );
        if( offerTimeStarted < 0 )
        {
            return true;
        }
        // The comparison is strict, so at exactly offerTimeInHours × 3600 seconds the offer still
        // counts as live.
        return ( ( AlleTro.Bridge.secondsFromUnixStartUntillNow() - offerTimeStarted ) > ( offerTimeInHours * 3600 ) );
    }

    private string formatedStringOf( int time )
    {
        // Pads single digits to two places: 7 becomes "07" and 12 stays "12".
        return time < 10 ? "0" + time : time.ToString();
    }
}
