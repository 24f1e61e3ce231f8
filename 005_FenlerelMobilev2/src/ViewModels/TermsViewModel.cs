/*
 * Drives one consent page that shows either a venue's terms text or its marketing text, both taken
 * from the VenueConsentModel passed in at navigation. Prepare picks the stage and sets the shown
 * text and title, switching to marketing when the terms text is empty. Accepting terms either
 * opens a second instance of this view model in the marketing stage, on the same model object, or
 * submits the consent. Accepting or declining marketing submits through venueService. Each
 * outcome, including pressing back, reaches listeners as a ConsentMessage published on the
 * messenger.
 */
using System;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using Fenlerel.Mobile.v2.Services.Interfaces;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Common.DomainClasses;
using Fenlerel.Mobile.v2.Models;
using System.Threading.Tasks;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.Plugin.Messenger;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class TermsViewModel : ExtMvxNavigationViewModel<VenueConsentModel>
    {
        readonly IMvxMessenger messenger;
        readonly IVenueService venueService;

        /// <summary>
        /// Holds the caller's model object itself, so the stage and consent flags written later are
        /// seen by the next page and by the submission.
        /// </summary>
        public INC<VenueConsentModel> VenueConsent;
        public INC<VenueResponse> Venue;
        public INC<GetConsentResponse> Consent;
        public INC<string> Terms;
        public INC<Terminal> Terminal; 

        public TermsViewModel(
            IMvxLogProvider logProvider,
            IMvxNavigationService navigationService,
            IMvxMessenger messenger,
            IVenueService venueService
        ) : base(logProvider, navigationService)
        {
            this.messenger = messenger;
            this.venueService = venueService;
            VenueConsent = new NC<VenueConsentModel>();
            Venue = new NC<VenueResponse>();
            Consent = new NC<GetConsentResponse>();
            Terms = new NC<string>(); 
            Terminal = new NC<Terminal>();

            Title = "Terms & Conditions";
        }

        public override void Prepare(VenueConsentModel parameter)
        {
            VenueConsent.Value = parameter;
            Venue.Value = parameter.Venue;
            Consent.Value = parameter.Consent;
            Terminal.Value = parameter.Terminal;

            // Prepare writes the new stage back onto the caller's model; if the marketing text is
            // also empty, the page shows empty text under the Marketing title.
            if(parameter.ConsentState == VenueConsentModel.EConsentStage.Terms && string.IsNullOrEmpty(Consent.Value.Terms))
            {
                // Terms blank so show marketing.
                parameter.ConsentState = VenueConsentModel.EConsentStage.Marketing;
            }

            // Any other stage leaves Terms unset and keeps the title from the constructor.
            switch (parameter.ConsentState)
            {
                case VenueConsentModel.EConsentStage.Terms:
                    Terms.Value = Consent.Value.Terms;
                    Title = "Terms & Conditions";
                    break;
                case VenueConsentModel.EConsentStage.Marketing:
                    Terms.Value = Consent.Value.Marketing;
                    Title = "Marketing";
                    break;
            }
        }
        
        public override async Task Initialize()
        {
            await base.Initialize();
        }
        public override async Task OnBackButtonPressed()
        {
            await base.OnBackButtonPressed();
            // Back counts as a decline: nothing is submitted, and the base handling runs before
            // the message is sent.
            messenger.Publish<ConsentMessage>(new ConsentMessage(this, ConsentMessage.ReasonCode.ConsentDeclined));
        }

        public async Task OnAccept()
        {
            switch (VenueConsent.Value.ConsentState)
            {
                case VenueConsentModel.EConsentStage.Terms:

                    VenueConsent.Value.TermsConsent = true;
                    
                    // Show marketing if there is any.
                    if(!string.IsNullOrEmpty(VenueConsent.Value.Consent.Marketing))
                    {
                        // The stage is changed on the shared model before navigating, so the new
                        // page's Prepare shows the marketing text; this page closes only after the
                        // new one is opened.
                        VenueConsent.Value.ConsentState = VenueConsentModel.EConsentStage.Marketing;
                        await NavigationService.Navigate<TermsViewModel, VenueConsentModel>(VenueConsent.Value); 

                        await NavigationService.Close(this);
                    }
                    else
                    {
                        // The page closes before submitting, so the outcome reaches listeners only
                        // through the messenger.
                        await NavigationService.Close(this);
                        if (await SubmitConsent())
                        {
                            messenger.Publish<ConsentMessage>(new ConsentMessage(this,
                                   ConsentMessage.ReasonCode.ConsentRequirementsMet));
                        }
                        else
                        {
                            messenger.Publish<ConsentMessage>(new ConsentMessage(this,
                                    ConsentMessage.ReasonCode.ConsentDeclined));
                        }
                        
                    }

                   
                    break;
                case VenueConsentModel.EConsentStage.Marketing:

                    await NavigationService.Close(this);
                    // TermsConsent is not set here, so it keeps whatever the model already held;
                    // when Prepare skipped straight to this stage, this class never set it.
                    VenueConsent.Value.MarketingConsent = true;

                    if (await SubmitConsent())
                    {
                        messenger.Publish<ConsentMessage>(new ConsentMessage(this,
                               ConsentMessage.ReasonCode.ConsentRequirementsMet));
                    }
                    else
                    {
                        messenger.Publish<ConsentMessage>(new ConsentMessage(this,
                                ConsentMessage.ReasonCode.ConsentDeclined));
                    }

                    break;
            }
        }

        public async Task OnDecline()
        {
            // The page closes first whichever stage is declined.
            await NavigationService.Close(this);

            switch (VenueConsent.Value.ConsentState)
            {
                case VenueConsentModel.EConsentStage.Terms:
                    VenueConsent.Value.TermsConsent = false;
                    // The submission result is not checked: declining terms always publishes
                    // ConsentDeclined.
                    await SubmitConsent();
                    messenger.Publish<ConsentMessage>(new ConsentMessage(this,
                            ConsentMessage.ReasonCode.ConsentDeclined));
                    break;
                case VenueConsentModel.EConsentStage.Marketing:
                    VenueConsent.Value.MarketingConsent = false;
                    // Declining marketing still meets the requirements when the submission
                    // succeeds; only a failed submission reports a decline.
                    if (await SubmitConsent())
                    {
                        messenger.Publish<ConsentMessage>(new ConsentMessage(this,
                               ConsentMessage.ReasonCode.ConsentRequirementsMet));
                    }
                    else
                    {
                        messenger.Publish<ConsentMessage>(new ConsentMessage(this,
                                ConsentMessage.ReasonCode.ConsentDeclined));
                    }
                    break;
            }
        }

        public async Task<bool> SubmitConsent()
        {
            // Sends the whole model, with the stage and both flags; the returned bool chooses
            // which message callers publish.
            return await venueService.SubmitConsent(VenueConsent.Value);
        }
    }
}
