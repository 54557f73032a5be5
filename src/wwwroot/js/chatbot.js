// Scrolls the ChatBot's message list to its last message.
window.scrollToBottom = function (element) {
    if (element) {
        element.scrollTop = element.scrollHeight;
    }
};
