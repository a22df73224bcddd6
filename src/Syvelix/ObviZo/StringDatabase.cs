/*
 * Holds the Portuguese messages the app shows as static strings, so every screen reads the same
 * text from one place. The fields are public and not readonly, so any code can replace a message
 * at runtime. The groups cover sharing, subscription and restore progress, form validation, saved
 * photos and the subscription offer.
 */
namespace Syvelix.ObviZo {
	/// <summary>
	/// A file with strings to be displayed in the app.  I highly suggest the use of a resource provider, such as iOS Localizable File or Android strings resource file.
	/// </summary>
	public class StringDatabase {
		/// <summary>
		/// The share phrases are fragments. Their trailing spaces let a name follow directly, and
		/// ShareMsgNeed begins with ". " so it can close a "Tenho ..." clause and start the next
		/// one.
		/// </summary>
		public static string ShareMsgINeed = "Eu preciso ";
		public static string ShareMsgIHave = "Eu tenho ";
		public static string ShareMsgHave  = "Tenho ";
		public static string ShareMsgNeed  = ". Preciso ";
		
		public static string WaitForShare = "Compartilhando no Facebook";
		public static string ShareError   = "Falha no compartilhamento";
		public static string ShareSuccess = "Publicado com sucesso";
		public static string ShareCancel  = "Compartilhamento cancelado";

		public static string PreparingSubscription = "Preparando assinatura";
		public static string SubscriptionFailed    = "Falha na assinatura";

		public static string PreparingRestore = "Preparando restauração";
		public static string RestoreFailed    = "Falha na restauração";

		public static string Loading = "Carregando";
		public static string Error   = "Erro";
		public static string Ok      = "Ok";

		public static string MustProvideEmail    = "Você deve fornecer um email";
		public static string MustProvideComments = "Você deve fornecer um comentário";
		public static string EmailIsNotValid     = "Email inválido";

		public static string PhotoWasSaved = "Sua foto foi salva em seu álbum";

		/// <summary>
		/// The weekly price is part of the literal text, so a price change means editing this
		/// string.
		/// </summary>
		public static string SubscriptionInfo = "Por R$ 2,99 por semana você pode descobrir detalhes interessantes sobre a personalidade dos Gogos e também ter acesso a todas as divertidas brincadeiras.";
		public static string SubscribeButtonText = "ASSINAR";
	}
}
