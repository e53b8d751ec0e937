/*
 * Defines the fixed navigation tree: 23 top-level entries, three of which have children, rebuilt
 * as new objects on each call. Permissions builds its permission strings from the entries' names,
 * so renaming an entry changes the permissions derived from it.
 */
namespace belmerel.Constants;

public static class Menus
{
    /// <summary>
    /// Builds a fresh list every time, so a caller may modify the result without affecting later
    /// calls.
    /// </summary>
    public static List<Menu> GetMenus()
    {
        // Child ids are the parent id with a digit appended: 8 gives 81 to 87, 9 gives 91 to 93
        // and 12 gives 121 to 124. Child paths extend the parent's path, as in /service/configs
        // under /service. Every sub-entry leaves Children null, so the tree is exactly two levels
        // deep. Icon holds a short key such as "group" or "email", and all four children of entry
        // 12 share the key "article". Counting both levels, the tree has 37 nodes, and Permissions
        // turns them into 185 permission strings.
        return
        [
            new Menu { Id = 1, Name = "Управление пользователями", Path = "/management-users", Icon = "group" },
            new Menu { Id = 2, Name = "Реферальная программа", Path = "/referral-program", Icon = "chain" },
            new Menu { Id = 3, Name = "Аккаунт и Биржа", Path = "/account-exchange", Icon = "dollar" },
            new Menu { Id = 4, Name = "Рынки", Path = "/markets", Icon = "market" },
            new Menu { Id = 5, Name = "Центр ответственности бота", Path = "/bot", Icon = "robot" },
            new Menu { Id = 6, Name = "Маркетинговый центр", Path = "/marketing", Icon = "notification" },
            new Menu { Id = 7, Name = "Смарт-заказы БиFi", Path = "/smart_orders", Icon = "bitfi" },
            new Menu
            {
                Id = 8, Name = "Сервисная зона", Path = "/service", Icon = "service",
                Children =
                [
                    new Menu { Id = 81, Name = "Конфигурация проекта", Path = "/service/configs", Icon = "config" },
                    new Menu { Id = 82, Name = "Электронная почта", Path = "/service/email", Icon = "email" },
                    new Menu { Id = 83, Name = "СМС сервисы", Path = "/service/sms", Icon = "sms" },
                    new Menu { Id = 84, Name = "Всплывчующие страницы", Path = "/service/popup", Icon = "popup" },
                    new Menu { Id = 85, Name = "Веб-страницы", Path = "/service/web", Icon = "web" },
                    new Menu { Id = 86, Name = "Документ-центр", Path = "/service/document", Icon = "document" },
                    new Menu { Id = 87, Name = "Центр пользовательских под-записок", Path = "/service/notes", Icon = "notes" }
                ]
            },
            new Menu
            {
                Id = 9,
                Name = "Центр Помощи", Path = "/helper", Icon = "helper",
                Children =
                [
                    new Menu { Id = 91, Name = "Категория услуг", Path = "/helper/categories", Icon = "option" },
                    new Menu { Id = 92, Name = "Услуги и Часто Задаваемые вопросы", Path = "/helper/faq", Icon = "problem" },
                    new Menu { Id = 93, Name = "Центр сообщения", Path = "/helper/message", Icon = "message" }
                ]
            },
            new Menu { Id = 10, Name = "Центр уведомлений", Path = "/notification", Icon = "setting" },
            new Menu { Id = 11, Name = "Глобальная аналитика и данные", Path = "/global", Icon = "chart" },
            new Menu
            {
                Id = 12, Name = "Электронная почта", Path = "/emails", Icon = "email",
                Children =
                [
                    new Menu { Id = 121, Name = "Шаблоны", Path = "/emails/templates", Icon = "article" },
                    new Menu { Id = 122, Name = "Рассылка", Path = "/emails/broadcast", Icon = "article" },
                    new Menu { Id = 123, Name = "Группы", Path = "/emails/groups", Icon = "article" },
                    new Menu { Id = 124, Name = "Журнал", Path = "/emails/logs", Icon = "article" }
                ]
            },
            new Menu { Id = 13, Name = "Юридический отдел", Path = "/law", Icon = "law" },
            new Menu { Id = 14, Name = "Сходство Бита", Path = "/bit-similarity", Icon = "bit" },
            new Menu { Id = 15, Name = "Промо и Партнерство", Path = "/promo-partnership", Icon = "handshake" },
            new Menu { Id = 16, Name = "Служба поддержки", Path = "/support-service", Icon = "headset" },
            new Menu { Id = 17, Name = "ValdaVia NFT", Path = "/nft", Icon = "nft" },
            new Menu { Id = 18, Name = "Управление Навыков", Path = "/skills", Icon = "skill" },
            new Menu { Id = 19, Name = "Фидбек на BELMEREL", Path = "/feedback", Icon = "feedback" },
            new Menu { Id = 20, Name = "Управление разрешениями", Path = "/role", Icon = "avatar" },
            new Menu { Id = 21, Name = "БиF+ Премиум Сервис", Path = "/premium", Icon = "premium" },
            new Menu { Id = 22, Name = "Копи Трейдинг", Path = "/copy-trading", Icon = "copy" },
            new Menu { Id = 23, Name = "FOREX", Path = "/forex", Icon = "forex" }
        ];
    }
}
